// Stand-in for Plugin.Media (Xam.Plugin.Media, not served by any registry here): the device
// camera. Taking a photo gives the picture file named by the setting DEVICE_CAMERA, and no photo
// (null) when that is unset or the file is missing.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DeviceCamera();

        private class DeviceCamera : IMedia
        {
            public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                // The camera answers after the call has returned, as a camera app does.
                await Task.Yield();

                string path = Environment.GetEnvironmentVariable("DEVICE_CAMERA");
                return File.Exists(path) ? new MediaFile(Path.GetFullPath(path)) : null;
            }
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public class StoreCameraMediaOptions
    {
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
