/*
 * A placeholder for the middle of a page when there is nothing to list: an icon tinted a fixed
 * orange above one line of text. The icon and text come either from the constructor arguments or
 * from the NoItemIcon and NoItemText XML attributes. ChangeText and ChangeIcon can swap them
 * afterwards.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace JalsaNor.Objects
{
    public class CustomNoItem : LinearLayout
    {
        private TextView tv;
        private ImageView iv;
        /// <summary>
        /// This holds a drawable resource id; 0 means none was given.
        /// </summary>
        private int IconResID;
        private string text;

        //CustomNoItem is the custoLayout, it will be display on the middle of page when no item available
        public CustomNoItem(Context context, int iconResID, string text) : base(context)
        {
            IconResID = iconResID;
            this.text = text;
            // Null attrs keeps the values just passed in, because only XML attributes overwrite
            // them.
            LayoutInit(context, null);
        }

        /// <summary>
        /// No icon or text is given here, so Init shows null text and icon resource 0 until
        /// ChangeText or ChangeIcon is called.
        /// </summary>
        public CustomNoItem(Context context) : base(context)
        {
            LayoutInit(context, null);
        }

        public CustomNoItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            LayoutInit(context, attrs);
        }

        public CustomNoItem(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            LayoutInit(context, attrs);
        }

        public CustomNoItem(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            LayoutInit(context, attrs);
        }
        private void LayoutInit(Context context, IAttributeSet attrs)
        {
            View view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.CustomNoItem, this);
            // XML attributes replace the icon and text. The icon is read as a resource id with 0 as
            // the default.
            if (attrs != null)
            {
                TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomNoItem);
                // A missing icon attribute yields 0.
                IconResID = a.GetResourceId(Resource.Styleable.CustomNoItem_NoItemIcon,0);
                // A missing text attribute leaves text null.
                text = a.GetString(Resource.Styleable.CustomNoItem_NoItemText);
            }

            // FindView must run before Init, because Init writes into the tv and iv views that
            // FindView looks up.
            FindView(view);

            Init();
        }

        private void Init()
        {
            tv.Text = text;
            iv.SetImageResource(IconResID);
            // Checked and unchecked states map to the same colour, so the tint stays constant
            // whatever state the image is in.
            iv.ImageTintList = new ColorStateList(new int[][]{
                new int[]{ Android.Resource.Attribute.StateChecked},
                new int[]{ -Android.Resource.Attribute.StateChecked }},
                new int[]{ Color.ParseColor("#ff5722"), Color.ParseColor("#ff5722") });
        }

        private void FindView(View view)
        {
            tv = view.FindViewById<TextView>(Resource.Id.v_CustomNoItem_tv);
            iv = view.FindViewById<ImageView>(Resource.Id.v_CustomNoItem_iv);
            iv.ImageTintList = new ColorStateList(new int[][]{
                new int[]{ Android.Resource.Attribute.StateChecked},
                new int[]{ -Android.Resource.Attribute.StateChecked }},
                new int[]{ Color.ParseColor("#ff5722"), Color.ParseColor("#ff5722") });
        }

        //ChangeText means change the no-item text 
        public void ChangeText(string text)
        {
            // Only the text changes; the icon and tint stay as set.
            tv.Text = text;
        }
        //ChangeIcon means change the no-item Icon 
        public void ChangeIcon(int resID)
        {
            iv.SetImageResource(resID);
        }
    }
}
