// Shared by the stand-ins: the phone's data folder ($ELBERIO_HOME, default ~/.elberio), read each time.
using System;
using System.IO;

namespace Stubs
{
    public static class StubHome
    {
        public static string Folder
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("ELBERIO_HOME");
                if (string.IsNullOrEmpty(home))
                    home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".elberio");
                return home;
            }
        }
    }
}
