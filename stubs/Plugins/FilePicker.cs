// Stand-in for LeoJHarris.FilePicker, which no registry serves. The file chooser is a device: the
// picked file is the one that the phone's user names; nothing named gives null (cancelled).
using System.IO;
using System.Threading.Tasks;
using LeoJHarris.FilePicker.Abstractions;

namespace LeoJHarris.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
        }

        public string FilePath { get; }
        public string FileName { get; }
    }

    public interface IFilePicker
    {
        Task<FileData> PickFileAsync();
    }
}

namespace LeoJHarris.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new FileChooser();

        class FileChooser : IFilePicker
        {
            public async Task<FileData> PickFileAsync()
            {
                var picked = await Plugins.DevicePrompt.Ask("file picker: name a file");
                return string.IsNullOrEmpty(picked) ? null : new FileData(Path.GetFullPath(picked));
            }
        }
    }
}
