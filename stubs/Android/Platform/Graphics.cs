// Stand-in for Android.Graphics (Mono.Android): Bitmap decode, scale and compress, done with SkiaSharp on JPEG/PNG bytes.
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap
    {
        internal readonly SKBitmap Pixels;

        internal Bitmap(SKBitmap pixels)
        {
            Pixels = pixels;
        }

        public enum CompressFormat
        {
            Jpeg,
            Png,
            Webp,
        }

        public int Width => Pixels.Width;

        public int Height => Pixels.Height;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            return new Bitmap(src.Pixels.Resize(new SKImageInfo(dstWidth, dstHeight), sampling));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var skFormat = format switch
            {
                CompressFormat.Png => SKEncodedImageFormat.Png,
                CompressFormat.Webp => SKEncodedImageFormat.Webp,
                _ => SKEncodedImageFormat.Jpeg,
            };
            // The stub itself does no range check on quality, unlike Android, which throws
            // IllegalArgumentException for a quality outside 0 to 100.
            return Pixels.Encode(stream, skFormat, quality);
        }
    }

    public static class BitmapFactory
    {
        // Android returns null for bytes it cannot decode.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var pixels = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return pixels == null ? null : new Bitmap(pixels);
        }
    }
}
