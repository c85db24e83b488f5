// Stand-in for Plugin.Media, which no registry serves. The camera is a device: the "photo it takes" is
// the file that the phone's user names, stored in the app's data folder under the options' Directory
// and Name; nothing named gives null, as a cancelled camera does.
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }

    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Camera();

        class Camera : IMedia
        {
            public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var shot = await Plugins.DevicePrompt.Ask("camera: name the photo's file");
                if (string.IsNullOrEmpty(shot))
                    return null;
                var folder = Path.Combine(PCLStorage.FileSystem.Current.LocalStorage.Path, options.Directory ?? "");
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, options.Name ?? Path.GetFileName(shot));
                File.Copy(shot, path, true);
                return new MediaFile(path);
            }
        }
    }
}
