// Stand-in of FFImageLoading (its Android and SVG parts) as the app uses it: load image data given as
// a string, resolve it (SVG text rendered through Svg.Skia), hand back a BitmapDrawable.
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using FFImageLoading.Drawables;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading
{
    public partial class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        /// <summary>A load of the image held in data: the text itself (RAW) or Base64 of its bytes.</summary>
        public TaskParameter LoadString(string data, DataEncodingType encoding = DataEncodingType.RAW) => new TaskParameter(data, encoding);
    }

    public static partial class TaskParameterPlatformExtensions
    {
        /// <summary>Runs the load on a worker thread; fails with the resolver's exception.</summary>
        public static async Task<SelfDisposingBitmapDrawable> AsBitmapDrawableAsync(this TaskParameter parameters)
        {
            Bitmap bitmap = await Task.Run(async () =>
            {
                IDataResolver resolver = parameters.CustomDataResolver ?? new DataResolver();
                DataResolverResult result = await resolver.Resolve(parameters.Identifier, parameters, CancellationToken.None).ConfigureAwait(false);
                Bitmap decoded = result?.Decoded ?? BitmapFactory.DecodeStream(result?.Stream);
                if (decoded == null)
                {
                    throw new InvalidDataException("The data is no image.");
                }
                return decoded;
            }).ConfigureAwait(false);
            return new SelfDisposingBitmapDrawable(null, bitmap);
        }
    }
}

namespace FFImageLoading.Work
{
    public enum DataEncodingType
    {
        RAW,
        Base64Encoded,
    }

    public partial class TaskParameter
    {
        internal TaskParameter(string data, DataEncodingType encoding)
        {
            Identifier = data;
            Encoding = encoding;
        }

        internal string Identifier { get; }

        internal DataEncodingType Encoding { get; }

        internal IDataResolver CustomDataResolver { get; private set; }

        public TaskParameter WithCustomDataResolver(IDataResolver resolver = null)
        {
            CustomDataResolver = resolver;
            return this;
        }

        /// <summary>The bytes the string stands for.</summary>
        internal byte[] GetBytes() => Encoding == DataEncodingType.Base64Encoded ? Convert.FromBase64String(Identifier) : System.Text.Encoding.UTF8.GetBytes(Identifier);
    }

    public partial interface IDataResolver
    {
        Task<DataResolverResult> Resolve(string identifier, TaskParameter parameters, CancellationToken token);
    }

    /// <summary>A resolved image: its bytes, or the image already decoded.</summary>
    public partial class DataResolverResult
    {
        public DataResolverResult(Stream stream)
        {
            Stream = stream;
        }

        public DataResolverResult(Bitmap decoded)
        {
            Decoded = decoded;
        }

        public Stream Stream { get; }

        public Bitmap Decoded { get; }
    }

    /// <summary>The resolver used when none is given: the string's bytes are the image file.</summary>
    internal class DataResolver : IDataResolver
    {
        public Task<DataResolverResult> Resolve(string identifier, TaskParameter parameters, CancellationToken token) =>
            Task.FromResult(new DataResolverResult(new MemoryStream(parameters.GetBytes())));
    }
}

namespace FFImageLoading.Svg.Platform
{
    /// <summary>Renders SVG text into a bitmap.</summary>
    public partial class SvgDataResolver : IDataResolver
    {
        private readonly int vectorWidth;
        private readonly int vectorHeight;
        private readonly bool useDipUnits;

        /// <summary>
        /// Size 0 keeps the SVG's own size (its width/height, else its viewBox); one size given scales
        /// the other in proportion. With useDipUnits the size is in dp (times the screen density).
        /// </summary>
        public SvgDataResolver(int vectorWidth = 0, int vectorHeight = 0, bool useDipUnits = true)
        {
            this.vectorWidth = vectorWidth;
            this.vectorHeight = vectorHeight;
            this.useDipUnits = useDipUnits;
        }

        public Task<DataResolverResult> Resolve(string identifier, TaskParameter parameters, CancellationToken token)
        {
            string svgText = Encoding.UTF8.GetString(parameters.GetBytes());
            using (var svg = new global::Svg.Skia.SKSvg())
            {
                SKPicture picture = svg.FromSvg(svgText);
                SKRect cull = picture?.CullRect ?? SKRect.Empty;
                if (cull.Width <= 0 || cull.Height <= 0)
                {
                    throw new InvalidDataException("The SVG has no size.");
                }
                float w = vectorWidth > 0 ? vectorWidth : vectorHeight > 0 ? cull.Width * vectorHeight / cull.Height : cull.Width;
                float h = vectorHeight > 0 ? vectorHeight : vectorWidth > 0 ? cull.Height * vectorWidth / cull.Width : cull.Height;
                float scale = useDipUnits ? Android.StandIn.DeviceHost.Density : 1f;
                Bitmap bitmap = Bitmap.CreateBitmap(Math.Max(1, (int)Math.Ceiling(w * scale)), Math.Max(1, (int)Math.Ceiling(h * scale)), Bitmap.Config.Argb8888);
                using (var canvas = new SKCanvas(bitmap.SkBitmap))
                {
                    canvas.Scale(bitmap.Width / cull.Width, bitmap.Height / cull.Height);
                    canvas.Translate(-cull.Left, -cull.Top);
                    canvas.DrawPicture(picture);
                }
                return Task.FromResult(new DataResolverResult(bitmap));
            }
        }
    }
}

namespace FFImageLoading.Drawables
{
    /// <summary>A BitmapDrawable that FFImageLoading's cache frees when no view shows it any more.</summary>
    public partial class SelfDisposingBitmapDrawable : BitmapDrawable
    {
        public SelfDisposingBitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) : base(res, bitmap) { }

        /// <summary>A displayed drawable is not freed; this stand-in has no cache that frees one.</summary>
        public void SetIsDisplayed(bool isDisplayed) { }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None,
    }
}
