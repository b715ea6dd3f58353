// Stand-in of Android.Graphics.Bitmap (an SKBitmap) and BitmapFactory (Mono.Android). Resources are
// the files of DeviceHost.ResourcesDir/drawable, found by the id's name in the app's Resource class.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.StandIn;
using SkiaSharp;

namespace Android.Graphics
{
    public partial class Bitmap : Java.Lang.Object
    {
        public enum Config { Alpha8, Rgb565, Argb4444, Argb8888 }

        public enum CompressFormat { Jpeg, Png, Webp }

        internal Bitmap(SKBitmap bitmap)
        {
            SkBitmap = bitmap;
        }

        /// <summary>The pixels (premultiplied, platform colour order).</summary>
        public SKBitmap SkBitmap { get; }

        public int Width => SkBitmap.Width;

        public int Height => SkBitmap.Height;

        /// <summary>A new bitmap of that size, all transparent.</summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }
            var bitmap = new SKBitmap(new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul));
            bitmap.Erase(SKColors.Transparent);
            return new Bitmap(bitmap);
        }

        /// <summary>A copy of src scaled to dstWidth x dstHeight, smoothed when filter is true.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            Bitmap dst = CreateBitmap(dstWidth, dstHeight, Config.Argb8888);
            src.SkBitmap.ScalePixels(dst.SkBitmap, filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest));
            return dst;
        }

        /// <summary>Writes the bitmap to the stream as PNG, JPEG or WebP (quality 0..100; PNG ignores it).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            SKEncodedImageFormat f = format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg
                : format == CompressFormat.Webp ? SKEncodedImageFormat.Webp : SKEncodedImageFormat.Png;
            return SkBitmap.Encode(stream, f, quality);
        }

        internal static Bitmap FromSk(SKBitmap decoded)
        {
            if (decoded == null)
            {
                return null;
            }
            if (decoded.ColorType != SKImageInfo.PlatformColorType || decoded.AlphaType != SKAlphaType.Premul)
            {
                var converted = new SKBitmap(new SKImageInfo(decoded.Width, decoded.Height, SKImageInfo.PlatformColorType, SKAlphaType.Premul));
                using (var canvas = new SKCanvas(converted))
                {
                    canvas.Clear(SKColors.Transparent);
                    canvas.DrawBitmap(decoded, 0, 0, new SKSamplingOptions(SKFilterMode.Nearest), null);
                }
                decoded.Dispose();
                decoded = converted;
            }
            return new Bitmap(decoded);
        }
    }

    public partial class BitmapFactory : Java.Lang.Object
    {
        /// <summary>The image in data[offset..offset+length), or null when it is no image.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (SKData skData = SKData.CreateCopy(new ReadOnlySpan<byte>(data, offset, length)))
            using (SKCodec codec = SKCodec.Create(skData))
            {
                return codec == null ? null : Bitmap.FromSk(SKBitmap.Decode(codec));
            }
        }

        /// <summary>The image read from the stream, or null when it is no image.</summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                byte[] data = ms.ToArray();
                return DecodeByteArray(data, 0, data.Length);
            }
        }

        /// <summary>
        /// The drawable resource as a bitmap, scaled from the baseline density (drawable/) to the
        /// screen's; null when the resource is no bitmap (an XML drawable).
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            Bitmap bitmap;
            using (FileStream stream = File.OpenRead(FindDrawableFile(id)))
            {
                bitmap = DecodeStream(stream);
            }
            float density = DeviceHost.Density;
            if (bitmap == null || density == 1f)
            {
                return bitmap;
            }
            return Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, (int)(bitmap.Width * density + 0.5f)), Math.Max(1, (int)(bitmap.Height * density + 0.5f)), true);
        }

        /// <summary>The file of the drawable with that id in DeviceHost.ResourcesDir/drawable (any extension).</summary>
        internal static string FindDrawableFile(int id)
        {
            Type drawables = DeviceHost.ResourceClass?.GetNestedType("Drawable");
            FieldInfo field = drawables?.GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id);
            string dir = System.IO.Path.Combine(DeviceHost.ResourcesDir, "drawable");
            string file = field == null || !Directory.Exists(dir) ? null
                : Directory.GetFiles(dir).FirstOrDefault(p => System.IO.Path.GetFileName(p).Split('.')[0] == field.Name);
            if (file == null)
            {
                throw new FileNotFoundException($"Resource ID #0x{id:x} ({field?.Name ?? "unknown"}) has no file in {dir}");
            }
            return file;
        }
    }
}
