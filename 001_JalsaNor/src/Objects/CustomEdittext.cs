/*
 * A compound input field: a title label, an EditText limited to a maximum length, and an icon that
 * clears the text. Both XML constructors read the title and textLength attributes, with 50 as the
 * default length, then Initialize inflates the layout into this view and wires the length filter,
 * the text watcher and the clear click. OnTextChanged shows the icon after a change that inserts
 * characters and hides it after a change that only deletes.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace JalsaNor.Objects
{
    public class CustomEdittext : LinearLayout, ITextWatcher
    {
        /// <summary>
        /// Maximum number of characters allowed in the EditText; it is 50 when the XML attribute is
        /// missing.
        /// </summary>
        private int textLength;
        Context context;
        private EditText editText;
        private TextView textView;
        private ImageView imageView;
        /// <summary>
        /// Replaced in both constructors by the attribute value, which is null when the attribute
        /// is absent, so "Title" is not kept in that case.
        /// </summary>
        private string title = "Title";

        public CustomEdittext(Context context,IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;

            TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomEdittext,0,0);

            title = a.GetString(Resource.Styleable.CustomEdittext_title);
            textLength = a.GetInteger(Resource.Styleable.CustomEdittext_textLength, 50);
                

            Initialize();
        }

        /// <summary>
        /// defStyle goes only to the base class; the attributes are still read with a default style
        /// of 0.
        /// </summary>
        public CustomEdittext(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.context = context;

            TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomEdittext, 0, 0);

            title = a.GetString(Resource.Styleable.CustomEdittext_title);
            textLength = a.GetInteger(Resource.Styleable.CustomEdittext_textLength, 50);

            Initialize();
        }



        private void Initialize()
        {
            // Inflate with this as the root attaches the layout to this view, so the view it
            // returns is this view.
            View view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.layout_custom_edittext, this);
            FindView(view);

            textView.Text = title;
            // The length filter stops input beyond textLength, e.g. a 51st character with the
            // default limit.
            editText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(textLength) });
            editText.AddTextChangedListener(this);
            imageView.Click += ImageView_Click;
        }

        private void ImageView_Click(object sender, EventArgs e)
        {
            // Clearing raises OnTextChanged with a count of 0, which hides the icon again.
            editText.Text = "";
        }

        private void FindView(View  view)
        {
            editText = view.FindViewById<EditText>(Resource.Id.editText);
            textView = view.FindViewById<TextView>(Resource.Id.textView);
            imageView = view.FindViewById<ImageView>(Resource.Id.imageView);
        }

        public void SetEditTextVal(string value)
        {
            editText.Text = value;
        }

        public string GetEditTextVal()
        {
            return editText.Text;
        }

        public EditText GetEditText()
        {
            return editText;
        }

        public void SetEditTextInputType(InputTypes type)
        {
            editText.InputType = type;
        }



        // events
        public void AfterTextChanged(IEditable s)
        {
        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
          
            // count is the number of characters inserted by this change, so typing or pasting
            // shows the icon and any pure deletion hides it, even when text remains. Invisible,
            // unlike Gone, keeps the icon's space so the layout does not shift.
            if (count > 0)
            {
                imageView.Visibility = ViewStates.Visible;
            }
            else
            {
                imageView.Visibility = ViewStates.Invisible;
            }
        }
    }
}
