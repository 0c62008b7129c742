/*
 * Two folder operations: one asynchronous install, and one that returns a folder string.
 */
using System.Threading.Tasks;

namespace BelroVik
{
    public interface IAppHelper
    {
        Task InstallDataFolderAsync(string folder);
        string GetResourceFolder(string folder);
    }
}
