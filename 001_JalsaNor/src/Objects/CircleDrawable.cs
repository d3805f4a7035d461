/*
 * Draws a filled circle in a color given as a string, optionally with a bitmap centered over it.
 * The image comes either from a Drawable that the second constructor renders once into a new
 * bitmap, or later from SetBitmapImage. Draw repaints both from these fields on every call.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;

namespace JalsaNor.Objects
{
    public class CircleDrawable : Drawable
    {
        private int radius;
        private Bitmap bitmap;
        private string backgroundColor;

        public CircleDrawable(int radius, string backgroundColor)
        {
            this.radius  = radius;
            this.backgroundColor = backgroundColor;
        }
        public CircleDrawable(Activity activity, int radius, string backgroundColor, Drawable drawable, int imagewidth, int imageHeight)
        {
            this.radius = radius;
            this.backgroundColor = backgroundColor;

            bitmap = MakeBitmap(activity, drawable, imagewidth, imageHeight);
        }
        /// <summary>
        /// Renders the drawable into a fresh ARGB_8888 bitmap of the requested size, and SetBounds
        /// stretches it to fill the whole bitmap before drawing.
        /// </summary>
        private Bitmap MakeBitmap(Activity activity, Drawable drawable, int imageWidth, int imageHeight)
        {
            Bitmap resizedbitmap = Bitmap.CreateBitmap(imageWidth, imageHeight, Bitmap.Config.Argb8888);
            var canvas = new Canvas(resizedbitmap);
            drawable.SetBounds(0, 0, imageWidth, imageHeight);
            drawable.Draw(canvas);
            return resizedbitmap;
        }
        public void SetBitmapImage(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }
        public override int Opacity
        {
            get { return 100; }
        }
        public override void Draw(Canvas canvas)
        {
            var path = new Path();
            // The circle is centered at (radius, radius), so it fills the square from 0 to
            // 2*radius on both axes whatever bounds the drawable was given.
            path.AddCircle(radius, radius, radius, Path.Direction.Ccw);
            var paint = new Paint(PaintFlags.AntiAlias);
            paint.Color = Color.ParseColor(backgroundColor);
            canvas.DrawPath(path, paint);
            if (bitmap != null)
            {
                // Centers the bitmap in that square using integer division: radius 50 with a 60x40
                // bitmap gives left 20 and top 30, and a bitmap wider than the circle gets a
                // negative offset.
                canvas.DrawBitmap(bitmap, ((2 * radius - bitmap.Width) / 2), ((2 * radius - bitmap.Height) / 2), null);
            }
        }
        public override void SetAlpha(int alpha)
        {

        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {

        }
    }
}
