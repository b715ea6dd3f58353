/*
 * Provides an image control that draws a background, a stretched bitmap and a border inside a
 * rounded clip, and loads that bitmap from an address string. ImageViewEnhanced raises BeforeDraw
 * and AfterDraw around the platform drawing; RoundedImageView wraps one, does its own painting in
 * BeforeDraw, and redraws whenever a visual property changes. Setting Url starts a background
 * thread that first checks a SharedPreferences cache of Base64 PNG strings. On a miss it reads a
 * content Uri for a "local:" prefix or an app resource for a "res:" prefix, downloads any other
 * address, and stores a successful result in the cache under the same address.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using Dasho.UIControlsWrappers;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Runtime;
using Android.Views;
using System.Net.Http;

namespace Dasho.Common
{
    public class ImageViewEnhanced : ImageView
    {
        public ImageViewEnhanced(Context context) :base(context)
        {

        }

        public ImageViewEnhanced(Context context, IAttributeSet attrs) :base(context, attrs)
        {

        }

        public ImageViewEnhanced(Context context, IAttributeSet attrs, int defStyleAttr) :base(context, attrs, defStyleAttr)
        {

        }

        /// <summary>
        /// When false, only the two events paint, so a subscriber can replace the platform drawing
        /// entirely.
        /// </summary>
        public bool AllowNativeDraw { get; set; } = true;

        public event Action<Canvas> BeforeDraw;
        public event Action<Canvas> AfterDraw;

        protected override void OnDraw(Canvas canvas)
        {
            // BeforeDraw runs first, so anything it draws, including a clip, lies under the
            // platform image and applies to it.
            BeforeDraw?.Invoke(canvas);

            if (AllowNativeDraw)
                base.OnDraw(canvas);

            AfterDraw?.Invoke(canvas);
        }


    }

    public class RoundedImageView : DashoUIControl
    {
        public ImageViewEnhanced ImageView { get; set; }

        Color backgroundColor = Color.Transparent;
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; Control.Invalidate(); }
        }

        Color borderColor = Color.Transparent;
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Control.Invalidate(); }
        }

        /// <summary>
        /// Border stroke width in pixels; 0 or less draws no border.
        /// </summary>
        int borderWidth = 5;
        public int BorderWidth
        {
            get { return borderWidth; }
            set { borderWidth = value; Control.Invalidate(); }
        }

        /// <summary>
        /// Corner radii in pixels along x and y, used for both the clip and the border; 0 gives
        /// square corners.
        /// </summary>
        int roundh = 0;
        public int RoundHorizontal
        {
            get { return roundh; }
            set { roundh = value; Control.Invalidate(); }
        }
        int roundv = 0;
        public int RoundVertical
        {
            get { return roundv; }
            set { roundv = value; Control.Invalidate(); }
        }

        internal void RemoveImage()
        {
            ImageBitmap = null;
            Control.Invalidate();
        }

        /// <summary>
        /// Goes to the inner view's platform drawing, which is separate from ImageBitmap and is
        /// drawn over it, inside the same rounded clip, while AllowNativeDraw is true.
        /// </summary>
        public void SetImageResource(int resId)
        {
            ImageView.SetImageResource(resId);
        }

        public void SetColorFilter(Color color)
        {
            // The filter applies to the inner view's own drawable; ImageBitmap is drawn with a
            // separate Paint and is not tinted.
            ImageView.SetColorFilter(color);
        }

        string url = null;
        /// <summary>
        /// The load starts before the field changes, so loadBitmap compares the new address with
        /// the old one and skips a repeat of the same value.
        /// </summary>
        public string Url
        {
            get { return url; }
            set
            {
                loadBitmap(value);
                url = value;
            }
        }

        Bitmap imageBitmap;

        /// <summary>
        /// The loader thread sets it too, so the redraw is posted to the UI thread.
        /// </summary>
        public Bitmap ImageBitmap
        {
            get { return imageBitmap; }
            set { imageBitmap = value; Control.PostInvalidate(); }
        }

        /// <summary>
        /// 0 when no bitmap is loaded.
        /// </summary>
        public int ImageWidth
        {
            get
            {
                if (ImageBitmap == null)
                    return 0;
                return ImageBitmap.Width;
            }
        }

        public int ImageHeight
        {
            get
            {
                if (ImageBitmap == null)
                    return 0;
                return ImageBitmap.Height;
            }
        }

        public RoundedImageView(Context context)
        {
            ImageView = new ImageViewEnhanced(context);

            ImageView.BeforeDraw += ImageView_BeforeDraw;

            Control = ImageView;
        }

        public static void SaveImageStringToStorage(string url, string data)
        {
            // Cache entries live in a private preferences file, keyed by the full address string,
            // such as "res:" followed by the resource id.
            var prefs = DashoActivity.act.GetSharedPreferences("MDashImages", FileCreationMode.Private);
            var prefEditor = prefs.Edit();

            prefEditor.PutString(url, data);
            prefEditor.Apply();
        }

        private void saveImage(string url, Bitmap img)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                // PNG is lossless, so the quality argument 0 does not lower quality; the bytes are
                // stored as Base64 text.
                img.Compress(Bitmap.CompressFormat.Png, 0, ms);

                SaveImageStringToStorage(url, Convert.ToBase64String(ms.ToArray()));
            }
        }

        public static string LoadImageFromStorage(string url)
        {
            var prefs = DashoActivity.act.GetSharedPreferences("MDashImages", FileCreationMode.Private);
           // Returns an empty string when the address has never been cached.
           return prefs.GetString(url, "");
        }

        private Bitmap loadImageFromStorage(string url)
        {
            string val = LoadImageFromStorage(url);

            if (val != "")
            {
                // Reverses saveImage: Base64 text back to bytes, then decoded into a bitmap.
                byte[] imageAsBytes = Android.Util.Base64.Decode(val, Android.Util.Base64Flags.Default);

                Bitmap bitmap = BitmapFactory.DecodeByteArray(imageAsBytes, 0, imageAsBytes.Length);

                return bitmap;
            }

            return null;
        }

        private void loadBitmap(string url)
        {
            if (this.url == url)
                return;

            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                // A cached entry wins over the source, so once an address is stored, its file,
                // resource or web content is not read again.
                var cachedImage =  loadImageFromStorage(url);

                if(cachedImage != null)
                {
                    ImageBitmap = cachedImage;
                    Control.PostInvalidate();

                    return;
                }

                if (url == null || url == "")
                    ImageBitmap = null;
                else if (url.StartsWith("local:"))
                {
                    try
                    {
                        // Substring(6) drops the six-character "local:" prefix, leaving the
                        // content Uri string for the ContentResolver; any exception is caught and
                        // the thread goes on to the final Invalidate.
                        Android.Net.Uri uri = Android.Net.Uri.Parse(url.Substring(6));
                        System.IO.Stream stream = DashoActivity.act.ContentResolver.OpenInputStream(uri);
                        ImageBitmap = BitmapFactory.DecodeStream(stream);
                        saveImage(url, ImageBitmap);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                else if (url.StartsWith("res:"))
                {
                    try
                    {
                        // Substring(4) drops "res:", so "res:42" becomes resource id 42.
                        int resId = int.Parse(url.Substring(4));
                        ImageBitmap = resourceToBitmap(resId);
                        saveImage(url, ImageBitmap);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                else
                {
                    try
                    {

                        // Any other address is downloaded whole with WebClient; an empty response
                        // leaves the current bitmap in place.
                        using (var webClient = new WebClient())
                        {
                            var imageBytes = webClient.DownloadData(url);
                            if (imageBytes != null && imageBytes.Length > 0)
                            {
                                 ImageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                                saveImage(url, ImageBitmap);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }

                // Every branch ends here except a cache hit, which redraws and returns early.
                Control.PostInvalidate();
            })).Start();
        }

        private void ImageView_BeforeDraw(Canvas canvas)
        {
            Rect rect = new Rect(
                0,
                0,
                Control.Width,
                Control.Height);

            RectF rectf = new RectF(rect);


            Android.Graphics.Path pth = new Android.Graphics.Path();
            pth.AddRoundRect(rectf, roundh , roundv, Android.Graphics.Path.Direction.Cw);
            // The rounded clip is set once and never restored, so the background, the bitmap, the
            // border and the platform drawing that follows are all cut to the rounded shape.
            canvas.ClipPath(pth);

            Paint backgroundBrush = new Paint();
            backgroundBrush.Color = this.BackgroundColor;
            backgroundBrush.AntiAlias = true;
            canvas.DrawRect(rectf, backgroundBrush);

            if (ImageBitmap != null)
            {
                Paint paint = new Paint
                {
                    AntiAlias = true,
                };

                Rect src = new Rect(
                    0,
                    0,
                    ImageBitmap.Width,
                    ImageBitmap.Height);

                // The whole bitmap is stretched into the whole control without keeping its aspect
                // ratio: a 200×100 bitmap in a 300×300 view is scaled 1.5 times across and 3 times
                // down.
                Rect dest = new Rect(rect);

                canvas.DrawBitmap(ImageBitmap, src, dest, paint);
            }

            if (this.BorderWidth > 0)
            {
                Paint borderPaint = new Paint();
                borderPaint.AntiAlias = true;
                borderPaint.Color = this.BorderColor;
                borderPaint.StrokeWidth = this.BorderWidth;
                borderPaint.SetStyle(Paint.Style.Stroke);

                // The stroke is centred on the rounded edge and half of it falls outside the clip,
                // so with BorderWidth 5 only about 2.5 pixels of border show.
                canvas.DrawRoundRect(rectf, roundh, roundv, borderPaint);
            }
        }

        private Bitmap resourceToBitmap(int resId)
        {
            var drawable = ImageView.Context.Resources.GetDrawable(resId);

            return drawableToBitmap(drawable);
        }

        public void SetImage(int resourceId)
        {
            this.Url = "res:" + resourceId.ToString();
        }

        public void SetImage(Android.Net.Uri uri)
        {
            this.Url = "local:" + uri.ToString();
        }

        public void SetImage(Drawable drawable)
        {
            // Sets the bitmap directly, with no Url and no cache entry.
            this.ImageBitmap = drawableToBitmap(drawable);
        }

        private Bitmap drawableToBitmap(Drawable drawable)
        {
            Bitmap bitmap = null;
            if (drawable is BitmapDrawable)
            {
                var bitmapDrawable = (BitmapDrawable)drawable;

                // A BitmapDrawable's own bitmap is returned as it is, not copied.
                if (bitmapDrawable.Bitmap != null)
                {
                    return bitmapDrawable.Bitmap;
                }
            }

            // Drawables with no intrinsic size, such as plain colour drawables, are rendered into
            // a 1×1 bitmap.
            if (drawable.IntrinsicWidth <= 0 || drawable.IntrinsicHeight <= 0)
            {
                bitmap = Bitmap.CreateBitmap(
                    1,

                    1,
                    Bitmap.Config.Argb8888);
            }
            else
            {
                bitmap = Bitmap.CreateBitmap(
                    drawable.IntrinsicWidth,

                        drawable.IntrinsicHeight,
                        Bitmap.Config.Argb8888);
            }

            var canvas = new Canvas(bitmap);
            // The bounds are set to the full bitmap so the drawable fills it.
            drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            drawable.Draw(canvas);

            return bitmap;
        }
    }
}
