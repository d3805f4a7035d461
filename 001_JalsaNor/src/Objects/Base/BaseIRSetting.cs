/*
 * Serves as the abstract LinearLayout base for an IR settings view. The constructor calls SetEvent
 * and detaching from the window calls DismissEvent; both are empty unless overridden. Subclasses
 * supply ReadSetting.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace JalsaNor.Objects.Base
{
    public abstract class BaseIRSetting : LinearLayout
    {


        public abstract void ReadSetting();
        
        protected BaseIRSetting(Context context) : base(context)
        {
            SetEvent();
        }
        
        public virtual  void SetEvent()
        {
           
        }

        public virtual  void DismissEvent()
        {
           
        }
        
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            DismissEvent();
        }
        
    }
}
