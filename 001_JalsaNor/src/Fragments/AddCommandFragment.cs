/*
 * Shows three wheel pickers for choosing a function, a repeat count and a delay, and builds an IR
 * command from what is picked. OnCreateView inflates the layout and then calls FindView, Listener
 * and Init in that order, because the last two use the picker fields that FindView sets. Init
 * fills each picker from a list. GetData later reads each picker's current position and uses it as
 * an index into the same list, so GetData must only be called after the view has been created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using MelsaLix.Models;
using MelsaLix.Models.OperatingModel;
using WheelPicker;

namespace JalsaNor.Fragments
{
    public class AddCommandFragment : Android.Support.V4.App.Fragment,WheelPicker.WheelPicker.OnItemSelectedListener
    {
        List<IRFunctionTypeModel> funcTypeList;
        List<String> listRepeat;
        List<String> listDelay;
        JalsaNor.Helpers.TypefaceUtil typeface;

        Android.App.Activity activity;

        WheelPicker.WheelPicker wpFuncType;
        WheelPicker.WheelPicker wpRepeat;
        WheelPicker.WheelPicker wpDelay;

        IRCommandModel commandModel;
        IRDeviceModel.SubDeviceType iRCategory;

        /// <summary>
        /// The function list must hold at least one entry, because Init reads its first name for
        /// the typeface and an empty list makes it throw. The category is cast to an int later and
        /// becomes the command's mode.
        /// </summary>
        public AddCommandFragment(Activity activity, List<IRFunctionTypeModel> functionType, IRDeviceModel.SubDeviceType irCategory)
        {
         
            funcTypeList = functionType;
            iRCategory = irCategory;
            this.activity = activity;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {

            var view = inflater.Inflate(Resource.Layout.fragmentAddIrCommand, container, false);

            // FindView has to come first, because Listener and Init would otherwise call methods
            // on null picker fields.
            FindView(view);
            Listener();
            Init();
            // Fonts are applied to the whole inflated view after the pickers are filled.
            typeface = new JalsaNor.Helpers.TypefaceUtil(activity);
            typeface.setFontTest(true, view);

            return view;
        }

        void Init()
        {
            List<string> listFunc = new List<string>();

            // Names are added in list order, so picker position i always refers to
            // funcTypeList[i], which GetData depends on.
            foreach (IRFunctionTypeModel IRFunction in funcTypeList)
            {
                listFunc.Add(IRFunction.F_Name);
            }

            wpFuncType.setData(listFunc);
            // The typeface is picked from the text of the first entry, and the same font is then
            // used for every item in that picker.
            wpFuncType.setTypeface(TypefaceUtil.GetTypeFace(listFunc[0]));

            // Repeat counts run from 1 to 10, so position 0 means one send and GetData parses the
            // text back, for example position 2 gives "3" and then 3.
            listRepeat = new List<string>
            {
                "1",
                "2",
                "3",
                "4",
                "5",
                "6",
                "7",
                "8",
                "9",
                "10",
            };

            wpRepeat.setData(listRepeat);
            wpRepeat.setTypeface(TypefaceUtil.GetTypeFace(listRepeat[0]));
            // Delays run from 0 to 10 seconds in half-second steps, which makes 21 entries;
            // position 5 is "2.5", which GetData turns into 2500 ms.
            listDelay = new List<string>
            {
                "0",
                "0.5",
                "1",
                "1.5",
                "2",
                "2.5",
                "3",
                "3.5",
                "4",
                "4.5",
                "5",
                "5.5",
                "6",
                "6.5",
                "7",
                "7.5",
                "8",
                "8.5",
                "9",
                "9.5",
                "10"
            };

            wpDelay.setData(listDelay);
            wpDelay.setTypeface(TypefaceUtil.GetTypeFace(listDelay[0]));
        }



        /// <summary>
        /// Delay is converted from seconds to milliseconds, so "2.5" becomes 2500. float.Parse uses
        /// the invariant culture, so the dot is always read as the decimal separator. The pickers'
        /// positions index the lists directly, so their order must match.
        /// </summary>
        public IRCommandModel GetData()
        {
            // The new command is also kept in the commandModel field and returned. The function is
            // stored by its F_ID rather than by its name.
            commandModel = new IRCommandModel
            {
                F_Delay = (int)(float.Parse(listDelay[wpDelay.getCurrentItemPosition()], CultureInfo.InvariantCulture) * 1000),
                F_Repeat = int.Parse(listRepeat[wpRepeat.getCurrentItemPosition()]),
                F_FunctionID = funcTypeList[wpFuncType.getCurrentItemPosition()].F_ID,
                F_Mode = (int)iRCategory
            };
            return commandModel;
        }

        /// <summary>
        /// The fragment itself handles selection events from all three pickers.
        /// </summary>
        void Listener()
        {
            wpFuncType.setOnItemSelectedListener(this);
            wpRepeat.setOnItemSelectedListener(this);
            wpDelay.setOnItemSelectedListener(this);
        }

        /// <summary>
        /// Every case only breaks, so selecting an item changes nothing here. The chosen values are
        /// read only when GetData runs.
        /// </summary>
        public void onItemSelected(WheelPicker.WheelPicker picker, Object data, int position)
        {
            switch (picker.Id)
            {

                case Resource.Id.Delay:
                    break;

                case Resource.Id.Func_Type:
                    break;

                case Resource.Id.Repeat:
                    break;
            }
        }

        /// <summary>
        /// These ids must exist in the fragmentAddIrCommand layout; otherwise FindViewById returns
        /// null and the calls that follow fail.
        /// </summary>
        void FindView(Android.Views.View view)
        {
            wpFuncType = view.FindViewById<WheelPicker.WheelPicker>(Resource.Id.Func_Type);
            wpRepeat = view.FindViewById<WheelPicker.WheelPicker>(Resource.Id.Repeat);
            wpDelay = view.FindViewById<WheelPicker.WheelPicker>(Resource.Id.Delay);
        }
    }
}
