// Part of the Android stand-in (see README.md): a rectangle and the scale animation.
namespace Android.Graphics
{
    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }
}

namespace Android.Views.Animations
{
    public class ScaleAnimation : Animation
    {
        /// <summary>
        /// The pivot types and values are dropped here, while Android scales about that pivot.
        /// </summary>
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue)
        {
            FromX = fromX;
            ToX = toX;
            FromY = fromY;
            ToY = toY;
        }

        public float FromX { get; }
        public float ToX { get; }
        public float FromY { get; }
        public float ToY { get; }
    }
}
