// Stand-in for SkiaSharp.Views.Forms (not served by any registry here): the Xamarin.Forms view
// that the app paints with SkiaSharp. The platform (the phone stand-in in stubs/Device) hands it
// a raster surface the size of the view in pixels through OnPaintSurface.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>Pixel size of the surface last painted.</summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>Asks the platform for a repaint; the phone stand-in repaints every canvas
        /// each time it draws the screen, so there is nothing to queue.</summary>
        public void InvalidateSurface()
        {
        }

        /// <summary>Called by the platform with a fresh surface to paint on.</summary>
        public void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            CanvasSize = new SKSize(e.Info.Width, e.Info.Height);
            PaintSurface?.Invoke(this, e);
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }
}
