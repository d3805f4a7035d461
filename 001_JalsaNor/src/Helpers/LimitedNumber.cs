/*
 * Android input filter that lets an edit through only when the whole resulting text parses as an
 * integer between two bounds.
 */
using Android.Text;
using Java.Lang;
using System;

namespace JalsaNor.Helpers
{
    public class LimitedNumber : Java.Lang.Object, IInputFilter
    {
        int min, max;

        public LimitedNumber(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            try
            {
                string d = dest.ToString();
                string s = source.ToString().Substring(start, end - start);
                // Splices the typed characters into the current text as the edit would: dest "2"
                // plus "5" typed at the end gives 25, rejected for bounds 0 and 23.
                int input = Java.Lang.Integer.ParseInt(d.Substring(0, dstart) + s + d.Substring(dend));
                if (isInRange(min, max, input))
                    return null;
            }
            catch (NumberFormatException nfe) { }
            // The null above keeps the edit as typed; this empty string drops it, and text that
            // fails to parse, such as an emptied field, ends here too.
            return new Java.Lang.String("");
        }

        private bool isInRange(int a, int b, int c)
        {
            // The bounds may come in either order: (5, 1) and (1, 5) both accept 1 through 5.
            return b > a ? c >= a && c <= b : c >= b && c <= a;
        }
    }
}
