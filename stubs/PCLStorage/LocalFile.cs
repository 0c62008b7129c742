// Stand-in for PCLStorage (not served here): a file on System.IO.
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public interface IFile
    {
        string Name { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
        Task DeleteAsync();
        Task RenameAsync(string newName, NameCollisionOption collisionOption);
    }

    internal sealed class LocalFile : IFile
    {
        public LocalFile(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path);

        public string Path { get; private set; }

        public Task<Stream> OpenAsync(FileAccess fileAccess)
        {
            Stream stream = fileAccess == FileAccess.Read
                ? new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite)
                : new FileStream(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, FileShare.Read);
            return Task.FromResult(stream);
        }

        public Task DeleteAsync()
        {
            if (!File.Exists(Path))
                throw new FileNotFoundException("File not found: " + Path, Path);
            File.Delete(Path);
            return Task.CompletedTask;
        }

        public Task RenameAsync(string newName, NameCollisionOption collisionOption)
        {
            var target = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), newName);
            // collisionOption is ignored, so File.Move throws whenever newName already exists.
            // PCLStorage instead follows the option and can replace the existing file or pick a
            // unique name.
            File.Move(Path, target);
            Path = target;
            return Task.CompletedTask;
        }
    }
}
