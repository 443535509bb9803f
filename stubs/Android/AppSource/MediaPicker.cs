// Stand-in for Microsoft.Maui.Media.MediaPicker and Microsoft.Maui.Storage.FileResult on Android (net10.0's FileResult cannot be opened); compiled into the app (CS0436).
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Media
{
    public static class MediaPicker
    {
        public static MediaPickerImplementation Default { get; } = new MediaPickerImplementation();
    }

    public class MediaPickerImplementation
    {
        /// <summary>
        /// Always true in this stub; MAUI's MediaPicker checks whether the device has a camera.
        /// </summary>
        public bool IsCaptureSupported => true;

        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) =>
            Task.FromResult(AndroidStandIn.Gallery.PickPhoto() is string path ? new FileResult(path) : null);

        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) =>
            Task.FromResult(new FileResult(AndroidStandIn.Gallery.TakePhoto()));
    }
}

namespace Microsoft.Maui.Storage
{
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public string ContentType => Path.GetExtension(FullPath).ToLowerInvariant() == ".png" ? "image/png" : "image/jpeg";

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }
}
