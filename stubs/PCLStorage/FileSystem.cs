// Stand-in for PCLStorage (not served here): the app's file system on System.IO.
// LocalStorage is the folder $ELBERIO_HOME/local (created when first asked for).
using System.IO;
using System.Threading.Tasks;
using Stubs;

namespace PCLStorage
{
    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new LocalFileSystem();
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
        Task<IFile> GetFileFromPathAsync(string path);
    }

    internal sealed class LocalFileSystem : IFileSystem
    {
        public IFolder LocalStorage
        {
            get
            {
                var path = Path.Combine(StubHome.Folder, "local");
                Directory.CreateDirectory(path);
                return new LocalFolder(path);
            }
        }

        public Task<IFile> GetFileFromPathAsync(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("File not found: " + path, path);
            return Task.FromResult<IFile>(new LocalFile(path));
        }
    }
}
