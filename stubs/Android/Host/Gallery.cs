// Stand-in for the Android photo gallery and camera: pictures in the data folder's Pictures, camera shots drawn with SkiaSharp into the cache.
using SkiaSharp;

namespace AndroidStandIn
{
    public static class Gallery
    {
        static string Folder => Directory.CreateDirectory(Path.Combine(DataFolder.Path, "Pictures")).FullName;

        static IEnumerable<FileInfo> Pictures => new DirectoryInfo(Folder).EnumerateFiles()
            .Where(f => f.Extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || f.Extension.Equals(".png", StringComparison.OrdinalIgnoreCase));

        // A new device's gallery holds one small photo.
        internal static void Seed()
        {
            if (!Pictures.Any())
                Draw(Path.Combine(Folder, "IMG_0001.jpg"), 640, 480);
        }

        // The user picks the newest picture; null when the gallery is empty (the picker is cancelled).
        public static string PickPhoto() => Pictures.OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault()?.FullName;

        public static string TakePhoto()
        {
            var path = Path.Combine(DataFolder.Path, "cache", "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Draw(path, 3264, 2448);
            Activities.Report("aparat: zdjęcie " + Path.GetFileName(path));
            return path;
        }

        static void Draw(string path, int width, int height)
        {
            using var bitmap = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(new SKColor(0x33, 0x66, 0x33));
                using var paint = new SKPaint { Color = SKColors.Wheat };
                canvas.DrawCircle(width / 2f, height / 2f, Math.Min(width, height) / 4f, paint);
            }
            using var file = File.Create(path);
            bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 90);
        }
    }
}
