using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using System;

namespace JalsaNor.Helpers
{
    /// <summary>
    /// A clickable text span drawn in blue that runs the Click action only while clickable is true.
    /// Because clickable starts false, a new span ignores taps until it is set.
    /// </summary>
    public class TouchableSpan : ClickableSpan
    {
        public Action<View> Click;
        public bool clickable { get; set; }

        public TouchableSpan()
        {
        }
        public override void OnClick(View widget)
        {
            if (Click != null)
                if (clickable)
                {
                    Click(widget);
                }
        }
        public override void UpdateDrawState(TextPaint ds)
        {
            base.UpdateDrawState(ds);
            ds.Color = Color.Blue;
        }
    }
}
