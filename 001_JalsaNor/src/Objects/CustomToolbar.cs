/*
 * A toolbar row with a header, left and right text labels, and left, right and second right icons,
 * which forwards taps to an IOnToolbarClick callback. There are two ways to build it. The two
 * layout-inflation constructors read the CustomToolbar styled attributes, show only the parts
 * given, and route clicks through OnClick. The Activity constructors take a toolbarType preset and
 * wire click delegates in LayoutInit. Both paths inflate custom_toolbar into the control and bind
 * the children through FindView before anything touches them, after which the public methods
 * change text, icons, visibility, colours and header at run time.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using JalsaNor.Helpers;
using System;
using System.Text;
using Xamarin.Essentials;
using static JalsaNor.Helpers.NordaDor;

namespace JalsaNor.Objects
{
    public class CustomToolbar : LinearLayout, View.IOnClickListener
    {
        private LinearLayout llRight, llLeft;
        private RelativeLayout llToolbar;
        public TextView tvToolbarHeader, tvRight, tvLeft;
        public ImageView ivLeft, ivRight, ivRight2;
        /// <summary>
        /// Header text from the styled attribute. It is null when the attribute is absent, and Init
        /// then hides the header.
        /// </summary>
        private string header = "";
        private Activity activity;
        /// <summary>
        /// Receives every tap. On the layout-inflation path it must be set through
        /// SetInterfaceListener before the first tap reaches OnClick.
        /// </summary>
        private IOnToolbarClick toolbarClick;
        private string leftText, rightText;
        /// <summary>
        /// Icon resource ids read from the attributes, where 0 means none was given.
        /// </summary>
        private int leftIconResID, rightIconResID;
        private bool transparentBackground;

        public CustomToolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // The views must exist before the attributes are applied, because Init writes to them.
            LayoutInitTest();

            var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomToolbar, 0, 0);
            leftText = a.GetString(Resource.Styleable.CustomToolbar_CustomToolbar_LeftText);
            rightText = a.GetString(Resource.Styleable.CustomToolbar_CustomToolbar_RightText);
            leftIconResID = a.GetResourceId(Resource.Styleable.CustomToolbar_CustomToolbar_LeftICon, 0);
            rightIconResID = a.GetResourceId(Resource.Styleable.CustomToolbar_CustomToolbar_RightICon, 0);
            header = a.GetString(Resource.Styleable.CustomToolbar_CustomToolbar_Header);
            transparentBackground = a.GetBoolean(Resource.Styleable.CustomToolbar_CustomToolbar_TransparentBackground, false);
            Init();
        }

        /// <summary>
        /// Same steps as the two-argument constructor, for callers that also pass a default style.
        /// </summary>
        public CustomToolbar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            LayoutInitTest();
            var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomToolbar, 0, 0);
            leftText = a.GetString(Resource.Styleable.CustomToolbar_CustomToolbar_LeftText);
            rightText = a.GetString(Resource.Styleable.CustomToolbar_CustomToolbar_RightText);
            leftIconResID = a.GetResourceId(Resource.Styleable.CustomToolbar_CustomToolbar_LeftICon, 0);
            rightIconResID = a.GetResourceId(Resource.Styleable.CustomToolbar_CustomToolbar_RightICon, 0);
            header = a.GetString(Resource.Styleable.CustomToolbar_CustomToolbar_Header);
            transparentBackground = a.GetBoolean(Resource.Styleable.CustomToolbar_CustomToolbar_TransparentBackground, false);
            Init();
        }

        public void SetInterfaceListener(IOnToolbarClick listener)
        {
            toolbarClick = listener;
        }

        public void VisibleRight2Icon(int resID)
        {
            // Shows the second right icon and hides the right text so the two do not share the
            // right side.
            ivRight2.Visibility = ViewStates.Visible;
            ivRight2.SetImageResource(resID);
            tvRight.Visibility = ViewStates.Gone;
        }

      
        private void Init()
        {
            // GetResourceId returns 0 when the attribute is missing, so an icon is shown only when
            // a real id was given.
            if (leftIconResID != 0)
            {
                ivLeft.SetImageResource(leftIconResID);
                ivLeft.Visibility = ViewStates.Visible;
            }
            else
            {
                ivLeft.Visibility = ViewStates.Gone;
            }

            if (rightIconResID != 0)
            {
                ivRight.SetImageResource(rightIconResID);
                ivRight.Visibility = ViewStates.Visible;
            }
            else
            {
                ivRight.Visibility = ViewStates.Gone;
            }


            // A text part is shown only for a non-blank string. Null, empty or whitespace-only
            // text hides it with Gone.
            if (!string.IsNullOrEmpty(leftText) && !(string.IsNullOrWhiteSpace(leftText)))
            {
                tvLeft.Text = leftText;
                tvLeft.Visibility = ViewStates.Visible;
            }
            else
            {
                tvLeft.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(rightText) && !(string.IsNullOrWhiteSpace(rightText)))
            {
                tvRight.Text = rightText;
                tvRight.Visibility = ViewStates.Visible;
            }
            else
            {
                tvRight.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(header) && !(string.IsNullOrWhiteSpace(header)))
            {
                tvToolbarHeader.Text = header;
                tvToolbarHeader.Visibility = ViewStates.Visible;
            }
            else
            {
                tvToolbarHeader.Visibility = ViewStates.Gone;
            }

            // Without this attribute the layout's own background stays.
            if (transparentBackground)
            {
                llToolbar.SetBackgroundColor(Color.Transparent);
            }
        }
        private void LayoutInitTest()
        {
            // Inflates with this control as root, then binds the views and registers this class as
            // the click listener for all five tap targets.
            View view = LayoutInflater.From(Context).Inflate(Resource.Layout.custom_toolbar, this);
            FindView(view);
            Listener();
        }

        private void Listener()
        {
            tvLeft.SetOnClickListener(this);
            tvRight.SetOnClickListener(this);
            ivLeft.SetOnClickListener(this);
            ivRight.SetOnClickListener(this);
            ivRight2.SetOnClickListener(this);
        }

        public void OnClick(View v)
        {
            // The left icon and left text share one callback, and so do the right text and right
            // icon. The second right icon has its own callback.
            switch (v.Id)
            {
                case Resource.Id.ivLeft:
                case Resource.Id.tvLeft:
                    toolbarClick.leftIconClicked();
                    break;
                case Resource.Id.tvRight:
                case Resource.Id.ivRight:
                    toolbarClick.rightIconClicked();
                    break;
                case Resource.Id.ivRight2:
                    toolbarClick.rightIcon2Clicked();
                    break;

            }
        }

        /// <summary>
        /// Sets five parts in one call. ivRight2 is not included.
        /// </summary>
        public void ChnageItemVisibility(ViewStates leftIconVis, ViewStates rightIconVis, ViewStates leftTextVis, ViewStates rightTextVis, ViewStates headerVis)
        {
            tvLeft.Visibility = leftTextVis;
            tvRight.Visibility = rightTextVis;
            ivLeft.Visibility = leftIconVis;
            ivRight.Visibility = rightIconVis;
            tvToolbarHeader.Visibility = headerVis;
        }

        /// <summary>
        /// Showing an icon here leaves the matching text as it is.
        /// </summary>
        public void SetIcon(bool left, int resID)
        {
            if (left)
            {
                ivLeft.Visibility = ViewStates.Visible;
                ivLeft.SetImageResource(resID);
            }
            else
            {
                ivRight.Visibility = ViewStates.Visible;
                ivRight.SetImageResource(resID);
            }
        }

        public void SetText(bool left, string text)
        {
            if (left)
            {
                tvLeft.Visibility = ViewStates.Visible;
                tvLeft.Text = text;
            }
            else
            {
                tvRight.Visibility = ViewStates.Visible;
                tvRight.Text = text;
            }
        }

        public void ChangeColor(NordaDor.ToolbarItems items, string hexColor)
        {
            // The selected and unselected states map to the same colour, so the tint does not
            // change with selection. hexColor must be a string that Color.ParseColor accepts, such
            // as #RRGGBB or #AARRGGBB; anything else throws.
            var colorState = new Android.Content.Res.ColorStateList(
                       new[]
                       {
                        new[]{ Android.Resource.Attribute.StateSelected },
                        new[] {-Android.Resource.Attribute.StateSelected }
                       },
                       new int[] {
                          (int)Color.ParseColor(hexColor),
                          (int)Color.ParseColor(hexColor)
                       });

            switch (items)
            {
                case NordaDor.ToolbarItems.Header:
                    tvToolbarHeader.SetTextColor(Android.Graphics.Color.ParseColor(hexColor));
                    break;
                case NordaDor.ToolbarItems.LeftText:
                    tvLeft.SetTextColor(Android.Graphics.Color.ParseColor(hexColor));
                    break;
                case NordaDor.ToolbarItems.LeftIcon:
                    ivLeft.ImageTintList = colorState;
                    break;
                case NordaDor.ToolbarItems.RightText:
                    tvRight.SetTextColor(Android.Graphics.Color.ParseColor(hexColor));
                    break;
                case NordaDor.ToolbarItems.RightIcon:
                    // RightIcon tints both right icons.
                    ivRight.ImageTintList = colorState;
                    ivRight2.ImageTintList = colorState;
                    break;
            }

        }

        /// <summary>
        /// Swaps the icon and the text on one side. Example with left true: if ivLeft is visible,
        /// it is hidden, tvLeft is shown and the result is true. If only tvLeft is visible, the
        /// swap goes back the other way and returns false. If neither is visible, nothing changes
        /// and the result is false.
        /// </summary>
        public bool CheckClickInOneSide(bool left)
        {
            if (left)
            {
                if (ivLeft.Visibility == ViewStates.Visible)
                {
                    ivLeft.Visibility = ViewStates.Gone;
                    tvLeft.Visibility = ViewStates.Visible;
                    return true;
                }
                else if (tvLeft.Visibility == ViewStates.Visible)
                {
                    tvLeft.Visibility = ViewStates.Gone;
                    ivLeft.Visibility = ViewStates.Visible;
                    return false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (ivRight.Visibility == ViewStates.Visible)
                {
                    ivRight.Visibility = ViewStates.Gone;
                    tvRight.Visibility = ViewStates.Visible;
                    return true;
                }
                else if (tvRight.Visibility == ViewStates.Visible)
                {
                    tvRight.Visibility = ViewStates.Gone;
                    ivRight.Visibility = ViewStates.Visible;
                    return false;
                }
                else
                {
                    return false;
                }
            }
        }

        public void ChangeHeader(string text)
        {
            // Forces the header visible, because the constructors may have hidden it.
            tvToolbarHeader.Visibility = ViewStates.Visible;
            tvToolbarHeader.Text = text;
        }

        public void ChangeVisibilityIconText(View view, ViewStates viewStates)
        {
            // Applies the given state to any view passed in, not only to this toolbar's children.
            view.Visibility = viewStates;
        }

        /// <summary>
        /// Callback supplied by the host, with one method for each group of tap targets.
        /// </summary>
        public interface IOnToolbarClick
        {
            void leftIconClicked();
            void rightIconClicked();
            void rightIcon2Clicked();
        }

        /// <summary>
        /// header is a string resource id, and 0 leaves the header invisible.
        /// </summary>
        public CustomToolbar(Activity mActivity, IOnToolbarClick callback, NordaDor.toolbarType toolbarType, int header = 0) : base(mActivity)
        {
            toolbarClick = callback;
            activity = mActivity;
            LayoutInit(toolbarType, false, false, header);
        }

        public CustomToolbar(Activity mActivity, IOnToolbarClick callback, NordaDor.toolbarType toolbarType, bool optional, bool transparentBackground, int header = 0) : base(mActivity)
        {
            toolbarClick = callback;
            activity = mActivity;
            LayoutInit(toolbarType, optional, transparentBackground, header);
        }

        public CustomToolbar(Activity mActivity, IOnToolbarClick callback, NordaDor.toolbarType toolbarType, bool optional, bool transparentBackground, string header) : base(mActivity)
        {
            toolbarClick = callback;
            activity = mActivity;
            // Passes 0 so LayoutInit hides the header, then UpdateHeader shows it with the given
            // text.
            LayoutInit(toolbarType, optional, transparentBackground, 0);
            UpdateHeader(header);
        }

        public void UpdateHeader(string header)
        {
            tvToolbarHeader.Visibility = ViewStates.Visible;
            tvToolbarHeader.Text = header;
        }

        private void LayoutInit(NordaDor.toolbarType toolbarType, bool optional, bool transparentBackground, int header = 0)
        {
            View view = LayoutInflater.From(Context).Inflate(Resource.Layout.custom_toolbar, this);
            // Stretches the inflated layout to the parent's width and sizes its height to its
            // content.
            LayoutParams layoutParams = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            view.LayoutParameters = layoutParams;

            FindView(view);
            if (header != 0)
            {
                // Resources.GetString throws for an id that is not a string resource.
                tvToolbarHeader.Text = Resources.GetString(header);
            }
            else
            {
                // Invisible is used instead of Gone so the header keeps its space in the layout.
                tvToolbarHeader.Visibility = ViewStates.Invisible;
            }

            // Each preset hides the parts it does not use, and parts a case does not touch keep
            // their inflated state. A value outside these cases leaves every part as inflated.
            switch (toolbarType)
            {
                case NordaDor.toolbarType.cancel:
                    // cancel hides the whole right group but keeps its space, and leaves text
                    // instead of an icon on the left.
                    llRight.Visibility = ViewStates.Invisible;
                    tvRight.Visibility = ViewStates.Gone;
                    ivLeft.Visibility = ViewStates.Gone;

                    tvRight.Text = Resources.GetString(Resource.String.notification_center_mark_all_readr);
                    break;
                case NordaDor.toolbarType.back:
                    llRight.Visibility = ViewStates.Invisible;
                    tvRight.Visibility = ViewStates.Gone;
                    tvLeft.Visibility = ViewStates.Gone;
                    break;
                case NordaDor.toolbarType.back_save:
                    // back_save keeps the left icon and the right text.
                    tvLeft.Visibility = ViewStates.Gone;
                    ivRight.Visibility = ViewStates.Gone;
                    break;
                case NordaDor.toolbarType.back_add:
                    tvLeft.Visibility = ViewStates.Gone;
                    ivRight.Visibility = ViewStates.Gone;
                    tvRight.Text = Resources.GetString(Resource.String.router_settings_add);
                    break;
                case NordaDor.toolbarType.cancel_save:
                    ivLeft.Visibility = ViewStates.Gone;
                    ivRight.Visibility = ViewStates.Gone;
                    break;
                case NordaDor.toolbarType.cancel_otherMethod:
                    ivLeft.Visibility = ViewStates.Gone;
                    tvLeft.Text = Resources.GetString(Resource.String.notification_center_mark_all_readr);
                    ivRight.Visibility = ViewStates.Gone;
                    tvRight.Text = Resources.GetString(Resource.String.other_methods_header);
                    break;
                // back_Menu, back_Refresh, back_qrCode and back_scanQrCode differ only in the
                // right icon image.
                case NordaDor.toolbarType.back_Menu:
                    tvLeft.Visibility = ViewStates.Gone;
                    tvRight.Visibility = ViewStates.Gone;
                    ivRight.SetImageResource(Resource.Drawable.ic_more);
                    break;
                case NordaDor.toolbarType.back_Refresh:
                    tvRight.Visibility = ViewStates.Gone;
                    tvLeft.Visibility = ViewStates.Gone;
                    ivRight.SetImageResource(Resource.Drawable.refresh_icon);
                    break;
                case NordaDor.toolbarType.back_qrCode:
                    tvRight.Visibility = ViewStates.Gone;
                    tvLeft.Visibility = ViewStates.Gone;
                    ivRight.SetImageResource(Resource.Drawable.qrCode);
                    break;
                case NordaDor.toolbarType.back_scanQrCode:
                    tvRight.Visibility = ViewStates.Gone;
                    tvLeft.Visibility = ViewStates.Gone;
                    ivRight.SetImageResource(Resource.Drawable.qrScan);
                    break;
            }

            if (transparentBackground)
            {
                llToolbar.SetBackgroundColor(Color.Transparent);
            }

            // The whole left container takes the tap, so a tap on either the left icon or the left
            // text reaches leftIconClicked. Listener is not called on this path, so OnClick is not
            // used here.
            llLeft.Click += delegate
            {
                toolbarClick.leftIconClicked();
            };

            tvRight.Click += delegate
            {
                toolbarClick.rightIconClicked();
            };

            ivRight.Click += delegate
            {
                toolbarClick.rightIconClicked();
            };

            ivRight2.Click += delegate
            {
                toolbarClick.rightIcon2Clicked();
            };
            // Typefaces are chosen from the final text, so this must follow every text assignment
            // above. tvRight's typeface is set only by SetRightText.
            tvLeft.Typeface = TypefaceUtil.GetTypeFace(tvLeft.Text);

            tvToolbarHeader.Typeface = TypefaceUtil.GetTypeFace(tvToolbarHeader.Text);
        }

        public void SetRightText(string text)
        {
            tvRight.Text = text;
            // Unlike SetText, this also resets the typeface from the new text.
            tvRight.Typeface = TypefaceUtil.GetTypeFace(tvRight.Text);
        }

        private void FindView(View view)
        {
            llToolbar = view.FindViewById<RelativeLayout>(Resource.Id.llToolbar);
            // The children are looked up inside llToolbar, so custom_toolbar must contain
            // llToolbar or the lookups below fail with a null reference.
            llRight = llToolbar.FindViewById<LinearLayout>(Resource.Id.llRight);
            llLeft = llToolbar.FindViewById<LinearLayout>(Resource.Id.llLeft);
            tvToolbarHeader = llToolbar.FindViewById<TextView>(Resource.Id.tvToolbarHeader);
            ivLeft = llToolbar.FindViewById<ImageView>(Resource.Id.ivLeft);
            ivRight = llToolbar.FindViewById<ImageView>(Resource.Id.ivRight);
            ivRight2 = llToolbar.FindViewById<ImageView>(Resource.Id.ivRight2);
            tvRight = llToolbar.FindViewById<TextView>(Resource.Id.tvRight);
            tvLeft = llToolbar.FindViewById<TextView>(Resource.Id.tvLeft);
        }

        public void IconVisiblity(View view, bool visible)
        {
            // false uses Gone, so the hidden view also gives up its space.
            if (visible)
                view.Visibility = ViewStates.Visible;
            else
                view.Visibility = ViewStates.Gone;
        }
    }
}
