/*
 * Draws the white, rounded background of the drop-down mini menu. The shape is a rectangle whose
 * top edge rises to a small pointed notch near the right end. It is outlined in light grey with a
 * soft grey shadow, and the size comes from the constructor, not from the drawable's bounds.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

namespace JalsaNor.Objects
{
    //CustomMenuBox is the background of dropdown miniMenu
    public class CustomMenuBox : Drawable
    {
        /// <summary>
        /// Width and height, in pixels, bound every path point in Draw.
        /// </summary>
        public int width;
        public int height;
        //Get the background with and height and will paint the progenital shape
        public CustomMenuBox(int menuWidth, int menuHeight)
        {
            width = menuWidth;
            height = menuHeight;
        }
        public override int Opacity
        {
            get
            {
                return 100;
            }
        }
        public override void Draw(Canvas canvas)
        {
            Paint paint = new Paint();
            paint.Color = Color.White;
            paint.SetStyle(Paint.Style.Fill);
            //Change the corner into round angle
            float CORNER_RADIUS = 10.0f;
            // The same corner effect goes on both fill and border, so their rounded corners line
            // up.
            CornerPathEffect radiusEffect = new CornerPathEffect(CORNER_RADIUS);
            paint.SetPathEffect(radiusEffect);


            Paint borderPaint = new Paint();
            borderPaint.Color = Color.ParseColor("#FFD5D5D5");
            borderPaint.StrokeWidth = 5;
            borderPaint.SetStyle(Paint.Style.Stroke);
            borderPaint.StrokeCap = Paint.Cap.Round;
            borderPaint.SetPathEffect(radiusEffect);
            borderPaint.SetShadowLayer(10.0f, 0f, 0f, Color.ParseColor("#FFD5D5D5"));

            //Draw a menu header shape in background
            float headerWidth = width / 6;
            // headerWidth is width / 6 in integer division. For width 300 it is 50. The top edge
            // then runs at y = 25, rises from x = 250 to the tip at (260, 6.25), and drops back at
            // x = 270.
            Path path = new Path();
            path.MoveTo(0, headerWidth / 2);
            path.LineTo(headerWidth * 5, headerWidth / 2);
            path.LineTo((float)(headerWidth * 5.2), headerWidth / 8);
            path.LineTo((float)(headerWidth * 5.4), headerWidth / 2);
            path.LineTo(width, headerWidth / 2);
            path.LineTo(width, height);
            path.LineTo(0, height);
            path.Close();
            // The border is stroked first and the fill drawn over it. This hides the inner half of
            // the 5-pixel stroke, leaving the outer edge and shadow visible.
            canvas.DrawPath(path, borderPaint);
            canvas.DrawPath(path, paint);
        }
        public override void SetAlpha(int alpha)
        {

        }
        public override void SetColorFilter(ColorFilter colorFilter)
        {

        }

    }
}
