// Stand-in for Microsoft.WindowsAzure.MobileServices (Azure Mobile Services client, not served here):
// names the server table that a data class is kept in.
using System;

namespace Microsoft.WindowsAzure.MobileServices
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class DataTableAttribute : Attribute
    {
        public DataTableAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
