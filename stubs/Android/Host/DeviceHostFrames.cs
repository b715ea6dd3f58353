// Stand-in of the phone's display: the window stack drawn onto a screen, and the redraw that an
// invalidated view asks for (one frame on the UI queue, however often it was asked), as Android's
// choreographer does.
using System;
using System.Linq;
using Android.App;
using SkiaSharp;

namespace Android.StandIn
{
    public static partial class DeviceHost
    {
        static bool framePending;
        static SKBitmap screen;

        /// <summary>Draws the window stack from the top activity up (dialogs over a dimmed screen).</summary>
        public static void DrawScreen(SKCanvas sk)
        {
            sk.Clear(SKColors.Black);
            var canvas = new Android.Graphics.Canvas(sk);
            // An activity's window is opaque (the theme's black): nothing below the top one shows.
            var all = windows.ToArray();
            int bottom = Math.Max(0, Array.FindLastIndex(all, w => w.Window == null && w.Touchable));
            foreach (var w in all.Skip(bottom))
            {
                if (w.Owner is Dialog)
                {
                    sk.DrawRect(0, 0, ScreenWidth, ScreenHeight, new SKPaint { Color = new SKColor(0, 0, 0, 0x99) });
                }
                RunGuarded(() => w.Root?.DrawPlaced(canvas));
            }
        }

        /// <summary>Redraws the screen on the UI queue soon.</summary>
        public static void RequestFrame()
        {
            if (framePending)
            {
                return;
            }
            framePending = true;
            Post(() =>
            {
                framePending = false;
                if (screen == null || screen.Width != ScreenWidth || screen.Height != ScreenHeight)
                {
                    screen?.Dispose();
                    screen = new SKBitmap(ScreenWidth, ScreenHeight);
                }
                LayoutWindows();
                using var sk = new SKCanvas(screen);
                DrawScreen(sk);
            });
        }
    }
}
