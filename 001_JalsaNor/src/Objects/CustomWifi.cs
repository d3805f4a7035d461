/*
 * Draws a signal-strength icon as four stacked arcs that open upward, each larger than the last.
 * mode chooses how many arcs are highlighted and width sets the scale. All geometry is rebuilt at
 * the start of each Draw, so the drawable can be redrawn any number of times.
 */
using Android.Graphics;
using Android.Graphics.Drawables;


namespace JalsaNor.Objects
{
	public class CustomWifi : Drawable
	{
		private int mode;

		private float width;

		private float left;

		private float top;

		private float right;

		private float bottom;

		private Paint paint;

		public override int Opacity => (int)Format.Rgba8888;

		public CustomWifi(int i, float width)
		{
			mode = i;

			this.width = width;
		}

		public override void Draw(Canvas canvas)
		{
			// The bounds start as a zero-size point at (width/2, width/2). Each pass widens left,
			// top and right by width/6 while bottom stays fixed. Example: width 60 gives stroke 6,
			// and arc 1 lies inside (20,20)-(40,30).
			right = width / 2.0f;

			bottom = width / 2.0f;

			left = width / 2.0f;

			top = width / 2.0f;

			paint = new Paint();

			paint.StrokeWidth = width / 10.0f;

			paint.SetStyle(Paint.Style.Stroke);

			paint.StrokeCap = Paint.Cap.Round;

			paint.SetPathEffect(new CornerPathEffect(10));

			for (int i = 0; i < 4; i++)
			{
				// Mode 0 draws every arc grey. Otherwise arcs with index below mode take the
				// highlight colour, and so does arc 0 in every case. Example: mode 2 highlights
				// arcs 0 and 1 and leaves 2 and 3 grey.
				if (mode == 0) //wifi mode
				{
					// The first oval has no size, so it is padded by one pixel on three sides to
					// show as a dot.
					if (i == 0)
					{
						DrawArc(canvas, Color.Rgb(184, 184, 184), left - 1, top - 1, right + 1, bottom);
					}
					else
					{
						DrawArc(canvas, Color.Rgb(184, 184, 184), left, top, right, bottom);
					}
				}
				else if (i < mode) //top-level mode
				{
					if (i == 0)
					{
						DrawArc(canvas, Color.Rgb(245, 185, 151), left - 1, top - 1, right + 1, bottom);
					}
					else
					{
						DrawArc(canvas, Color.Rgb(245, 185, 151), left, top, right, bottom);
					}
				}
				else
				{
					if (i == 0)
					{
						DrawArc(canvas, Color.Rgb(245, 185, 151), left - 1, top - 1, right + 1, bottom);
					}
					else
					{
						DrawArc(canvas, Color.Rgb(184, 184, 184), left, top, right, bottom);
					}
				}

				left = left - width / 6;

				top = top - width / 6;

				right = right + width / 6;
			}

		}

		private void DrawArc(Canvas canvas, Color color, float left, float top, float right, float bottom)
		{
			paint.Color = color;

			// Starting at -45 degrees with sweep -90 covers the top quarter of the oval, from
			// upper right to upper left.
			canvas.DrawArc(left, top, right, bottom, -45, -90, false, paint);
		}

		public override void SetAlpha(int alpha)
		{

		}

		public override void SetColorFilter(ColorFilter colorFilter)
		{

		}
	}
}
