// Stand-in for PCLStorage, which no registry serves: files in the app's data folder on the real file
// system. An absolute path stays as it is.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum FileAccess { Read, ReadAndWrite }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
    }

    public interface IFolder
    {
        string Path { get; }
        Task<IFile> GetFileAsync(string name);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new DiskFileSystem();

        class DiskFileSystem : IFileSystem
        {
            public IFolder LocalStorage { get; } =
                new DiskFolder(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create));
        }

        class DiskFolder : IFolder
        {
            public DiskFolder(string path) => Path = path;

            public string Path { get; }

            public Task<IFile> GetFileAsync(string name)
            {
                var path = System.IO.Path.Combine(Path, name);
                // A missing file throws here, when GetFileAsync is called, because this stub is
                // not an async method; PCLStorage's own GetFileAsync is async, so there the same
                // error comes out of the returned task when it is awaited.
                if (!File.Exists(path))
                    throw new FileNotFoundException("File not found: " + name, path);
                return Task.FromResult<IFile>(new DiskFile(path));
            }
        }

        class DiskFile : IFile
        {
            public DiskFile(string path) => Path = path;

            public string Name => System.IO.Path.GetFileName(Path);

            public string Path { get; }

            public Task<Stream> OpenAsync(FileAccess fileAccess) =>
                Task.FromResult<Stream>(fileAccess == FileAccess.Read ? File.OpenRead(Path) : File.Open(Path, FileMode.Open, System.IO.FileAccess.ReadWrite));
        }
    }
}
