/*
 * Lets the user pick a TV brand and one of its IR code sets for a device, test keys through an
 * embedded web page, and save the choice to the device. On construction the view inflates its
 * layout, builds the page from asset templates, subscribes to IR status events and shows the
 * loader. ReadSetting asks the device for its stored code index, and the status handler maps that
 * index back to a brand and its full code list. CurrentTVCodes and currentCodeIndex are the shared
 * state: Next steps through them, Save writes the selected entry in two device calls, and page key
 * presses reach TVButtonClicked through the JSInvoker bridge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.DbModel.IRDB;
using MelsaLix.Models.OperatingModel;
using static Android.Views.View;

namespace JalsaNor.Objects.DeviceSetting
{
    public class IRTVSetting : BaseIRSetting, IOnClickListener
    {
        private Button btnSelectBrand, btnSave, btnNext;
        private TextView tvBrandName;
        private Activity activity;
        private T_Device device;
        private TypefaceUtil typeface;
        private WebView webView;
        private MyWebClient myWebViewClient;

        /// <summary>
        /// Position of the selected code within CurrentTVCodes; it is shared with WebAppInterface,
        /// which reads it on a worker thread to pick the code to test.
        /// </summary>
        public int currentCodeIndex;

        /// <summary>
        /// Starts as an empty list, so the Next, Save and test-key guards see Count 0 and do
        /// nothing until a brand is chosen or read back from the device.
        /// </summary>
        public List<T_TVBrandCode> CurrentTVCodes = new List<T_TVBrandCode>();
        public IRTVSetting(Activity activity, T_Device device) : base(activity)
        {
            this.device = device;
            this.activity = activity;
            LayoutInit();
        }

        private void LayoutInit()
        {
            // Inflating with this as the root attaches the layout to this view, so FindView must
            // run before LoadingPage, which needs webView.
            var view = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.view_setting_ir_tv, this);
            FindView(view);
            Listener();

            LoadingPage("setting_ir_tv.html", "setting_ir_tv.css", null, "setting_ir_tv.js", null, false);
            SetEvent();
            ((DeviceSettingIRActivtiy)activity).loader.ShowLoader();
            typeface = new TypefaceUtil(activity);
            typeface.setFontTest(true, view);
        }

        public override void SetEvent()
        {
            UAPClient.Instance.DeviceIRStatusEvent += Instance_DeviceIRStatusEvent;
        }

        public override void DismissEvent()
        {
            UAPClient.Instance.DeviceIRStatusEvent -= Instance_DeviceIRStatusEvent;

        }
        private void Instance_DeviceIRStatusEvent(object source, IROperatingEvent e)
        {
            // Only the reply to the request built in ReadSetting passes: same device, TV sub-type,
            // Read, OutputParameter and DBCodeIndex. Every other IR status event is ignored.
            if (e.GetInfo().deviceID == device.F_DeviceUID && e.GetInfo().subDeviceType ==
                          IRDeviceModel.SubDeviceType.TV && e.GetInfo().typeOfSetting == IRDeviceModel.TypeOfSetting.Read &&
                         e.GetInfo().modeOfSetting == IRDeviceModel.ModeOfSetting.OutputParameter &&
                         e.GetInfo().parameterModeType == IRDeviceModel.ParameterModeType.DBCodeIndex)
            {

                activity.RunOnUiThread(() => { ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError(); });
                // An index of 0 only hides the loader and leaves the brand label and Next text
                // unchanged; otherwise the code row is resolved to its brand and then to all codes
                // of that brand.
                if (e.GetInfo().DbCodeIndex != 0)
                {
                    T_TVBrandCode brandCodeInfo = IRDBModel.GetTVBrandCodeInfo(e.GetInfo().DbCodeIndex);
                    if (brandCodeInfo != null)
                    {
                        T_TVBrand brandInfo = IRDBModel.GetTVBrandInfo(brandCodeInfo.F_BrandID);
                        if (brandInfo != null)
                        {
                            CurrentTVCodes = IRDBModel.GetTVBrandCode(brandInfo.F_ID);
                            // find index of current codeID

                            int index = CurrentTVCodes.FindIndex(a => a.F_ID == brandCodeInfo.F_ID);
                            // Labels are changed on the UI thread because this handler is raised
                            // from the client event. With 12 codes and the stored code at position
                            // 3, the button reads "( 4 / 12 )". If FindIndex finds no match, the
                            // index is -1 and Save's range check skips saving.
                            activity.RunOnUiThread(() =>
                            {
                                if (CurrentTVCodes.Count > 0)
                                {
                                    currentCodeIndex = index;
                                    btnNext.Text = Resources.GetString(Resource.String.Next_N) + " ( " + (currentCodeIndex + 1) + " / " + CurrentTVCodes.Count + " ) ";
                                    tvBrandName.Text = Resources.GetString(Resource.String.TVBrand) + brandInfo.F_Name;
                                }
                                else
                                {
                                    btnNext.Text = "";
                                }
                            });
                        }
                    }
                }

            }
        }

        public override void ReadSetting()
        {
            // The request is sent on a worker thread, and a result of 0 shows the not-responding
            // error. A non-zero result leaves the loader up until the status event arrives.
            new System.Threading.Thread(delegate ()
            {

                IRDeviceModel m = new IRDeviceModel();
                m.deviceID = device.F_DeviceUID;
                m.typeOfSetting = IRDeviceModel.TypeOfSetting.Read;
                m.modeOfSetting = IRDeviceModel.ModeOfSetting.OutputParameter;
                m.parameterModeType = IRDeviceModel.ParameterModeType.DBCodeIndex;
                m.subDeviceType = IRDeviceModel.SubDeviceType.TV;
                if (UAPClient.Instance.ReadModifyIR(m) == 0)
                {
                    activity.RunOnUiThread(() =>
                    {
                        ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                        ((DeviceSettingIRActivtiy)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                }

            }).Start();
        }

        public virtual void LoadingPage(string html, string css, string css1,
       string js, string js1, bool suportBootstrap)
        {
            // Each call builds a new client and subscribes MyWebViewClient_finisLoadurlEvent to
            // it, so the page's Init call is made when that client reports the load finished.
            myWebViewClient = new MyWebClient(webView, activity);

            myWebViewClient.finisLoadurlEvent += MyWebViewClient_finisLoadurlEvent;
            AssetManager assets = activity.Assets;

            String file_content;
            using (var sr = new StreamReader(assets.Open("layout/" + html)))
            {
                file_content = sr.ReadToEnd();
            }

            string response;
            using (var sr = new StreamReader(assets.Open("layout/main_layout.html")))
            {
                response = sr.ReadToEnd();
            }

            // main_layout.html is a template with comment placeholders. The body, the font
            // stylesheet, the given stylesheet and the main script replace them in turn, all
            // pointing at android_asset paths.
            response = response.Replace("<!--body-->", file_content);
            response = response.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
            response = response.Replace("<!--css-->", " <link href=\"file:///android_asset/css/" + css + "\" rel=\"stylesheet\" />");

            response = response.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/" + js + "\"></script>");

            // Extra scripts come as one slash-separated string filled into numbered placeholders.
            // For example, "a.js/b.js" puts a.js into <!--script1--> and b.js into <!--script2-->;
            // placeholders with no entry stay as comments.
            if (js1 != null)
            {
                String[] js_list = js1.Split("/");
                for (int i = 0; i < js_list.Length; i++)
                {
                    response = response.Replace("<!--script" + (i + 1) + "-->", "<script src=\"file:///android_asset/js_script/" + js_list[i] + "\"></script>");
                }
            }

            if (css1 != null)
            {
                String[] css_list = css1.Split("/");
                for (int i = 0; i < css_list.Length; i++)
                {
                    response = response.Replace("<!--css" + (i + 1) + "-->", " <link href=\"file:///android_asset/css/" + css_list[i] + "\" rel=\"stylesheet\" />");
                }
            }

            // Removal matches the exact single-quoted tag text, so bootstrap is dropped only when
            // the template writes it in exactly this form.
            if (suportBootstrap == false)
            {
                response = response.Replace("<link rel='stylesheet' href='file:///android_asset/css/bootstrap.css' />", "");
                response = response.Replace("<script src='file:///android_asset/js_script/bootstrap.js'></script>", "");
            }

            myWebViewClient.LoadHtml(response);

            // The bridge is registered under the name JSInvoker, so page script calls
            // TVButtonClicked through that object. It is added before the HTML is loaded.
            webView.AddJavascriptInterface(new WebAppInterface(this, device.F_DeviceUID), "JSInvoker");

            webView.LoadDataWithBaseURL(null, response, "text/html", "UTF-8", null);
            webView.SetWebViewClient(myWebViewClient);
            webView.SetWebChromeClient(new WebChromeClient());
        }

        private void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            activity.RunOnUiThread(() =>
            {
                // The whole string is passed unchanged as one argument to the page's Init
                // function.
                string intialString = "5;2;4;0;18;19;1;3;7;8;9;10;11;12;13;14;15;17;20;21;24;22;23";

                myWebViewClient.Jsfunction("Init('" + intialString + "');");
            });
        }

        private void Listener()
        {
            btnSelectBrand.SetOnClickListener(this);
            btnSave.SetOnClickListener(this);
            btnNext.SetOnClickListener(this);

        }

        private void FindView(View view)
        {
            btnSelectBrand = view.FindViewById<Button>(Resource.Id.btnSelectBrand);
            btnNext = view.FindViewById<Button>(Resource.Id.btnNext);
            btnSave = view.FindViewById<Button>(Resource.Id.btnSave);
            webView = view.FindViewById<WebView>(Resource.Id.webView);
            tvBrandName = view.FindViewById<TextView>(Resource.Id.tvBrandName);

        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btnNext:
                    // Next moves forward only and stops at the last code, with no wrap-around.
                    // With 5 codes and index 4, a click changes nothing.
                    if (CurrentTVCodes != null && CurrentTVCodes.Count > 0)
                    {
                        if (!(currentCodeIndex >= CurrentTVCodes.Count - 1))
                        {
                            currentCodeIndex = currentCodeIndex + 1;
                            // The page's Reset function is called each time the code set changes.
                            myWebViewClient.Jsfunction("Reset();");
                            btnNext.Text = Resources.GetString(Resource.String.Next_N) + " ( " + (currentCodeIndex + 1) + " / " + CurrentTVCodes.Count + " ) ";
                        }
                    }
                    break;
                case Resource.Id.btnSave:
                    // Save needs a valid position; this also covers the -1 left when the stored
                    // code was not found in its brand list.
                    if (CurrentTVCodes == null || currentCodeIndex < 0 || currentCodeIndex >= CurrentTVCodes.Count)
                        break;
                    ((DeviceSettingIRActivtiy)activity).loader.ShowLoader();
                    try
                    {
                        // Both writes are blocking device calls, so they run off the UI thread.
                        // The selected code is read when the thread runs, not when Save was
                        // clicked.
                        new System.Threading.Thread(delegate ()
                        {
                            IRDeviceModel modeModel = new IRDeviceModel();
                            modeModel.deviceID = device.F_DeviceUID;
                            modeModel.typeOfSetting = IRDeviceModel.TypeOfSetting.Write;
                            modeModel.modeOfSetting = IRDeviceModel.ModeOfSetting.OutputParameter;
                            modeModel.parameterModeType = IRDeviceModel.ParameterModeType.CommandCode;
                            modeModel.subDeviceType = IRDeviceModel.SubDeviceType.TV;
                            T_TVALL tvALL = IRDBModel.GetTVCode(CurrentTVCodes[currentCodeIndex].F_CodeID);
                            modeModel.commandCode = IRDeviceModel.CommandMakerForTVParameter(tvALL.F_Code, tvALL.F_DecodeType);
                            // The first write sends the command built from the code's stored code
                            // and decode type. The code index is written only if that first write
                            // returns 1, and a failure at either step shows the not-responding
                            // error.
                            if (UAPClient.Instance.ReadModifyIR(modeModel) == 1)
                            {
                                IRDeviceModel m = new IRDeviceModel();
                                m.deviceID = device.F_DeviceUID;
                                m.typeOfSetting = IRDeviceModel.TypeOfSetting.Write;
                                m.modeOfSetting = IRDeviceModel.ModeOfSetting.OutputParameter;
                                m.parameterModeType = IRDeviceModel.ParameterModeType.DBCodeIndex;
                                m.subDeviceType = IRDeviceModel.SubDeviceType.TV;
                                m.DbCodeIndex = CurrentTVCodes[currentCodeIndex].F_ID;
                                if (UAPClient.Instance.ReadModifyIR(m) == 1)
                                {
                                    activity.RunOnUiThread(() =>
                                    {
                                        ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();

                                        Intent i = new Intent(activity, typeof(DialogActivity));
                                        DialogModel dialogModel = new DialogModel
                                        {
                                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                                            F_ButtonType = NordaDor.ButtonType.Ok,
                                            F_Content = Resources.GetString(Resource.String.Config_Successful)
                                        };
                                        // The dialog content is handed over through
                                        // DBContext.SetObjectKeeper rather than the intent, and it
                                        // is stored before DialogActivity is started.
                                        DBContext.SetObjectKeeper(dialogModel);
                                        activity.StartActivity(i);

                                    });
                                }
                                else
                                {
                                    activity.RunOnUiThread(() =>
                                    {
                                        ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                                        ((DeviceSettingIRActivtiy)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                    });
                                }

                            }
                            else
                            {
                                activity.RunOnUiThread(() =>
                                {
                                    ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                                    ((DeviceSettingIRActivtiy)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                });
                            }



                        }).Start();
                    }
                    catch (Exception ex)
                    {

                    }
                    break;
                case Resource.Id.btnSelectBrand:
                    Intent intent = new Intent(activity, typeof(SearchActivity));
                    intent.PutExtra("Type", "TV");
                    // SearchActivity is started with Type "TV" and request code 41, so its result
                    // returns to the hosting activity's result callback.
                    activity.StartActivityForResult(intent, 41);
                    break;
            }
        }

        public void SetBrandName(String name, int brandID)
        {
            T_TVBrand brandInfo = IRDBModel.GetTVBrandInfo(brandID);
            // Choosing a brand replaces the code list and restarts at the first code. An empty
            // list clears the Next text and leaves the brand label as it was.
            CurrentTVCodes = IRDBModel.GetTVBrandCode(brandID);

            if (CurrentTVCodes.Count > 0)
            {
                currentCodeIndex = 0;
                btnNext.Text = Resources.GetString(Resource.String.Next_N) + " ( " + (currentCodeIndex + 1) + " / " + CurrentTVCodes.Count + " ) ";
                tvBrandName.Text = Resources.GetString(Resource.String.TVBrand) + brandInfo.F_Name;
            }
            else
            {
                btnNext.Text = "";
            }

        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Leaving the window unsubscribes from the client event, so status replies no longer
            // reach this view after it is removed.
            DismissEvent();
        }

        /// <summary>
        /// Java-visible object exposed to the page through JavascriptInterface; it holds the
        /// setting view to read the currently selected code.
        /// </summary>
        public class WebAppInterface : Java.Lang.Object
        {
            IRTVSetting context;
            private string deviceUID;
            /** Instantiate the interface and set the context */
            public WebAppInterface(IRTVSetting context, string uuid)
            {
                this.context = context;
                this.deviceUID = uuid;

            }
            /// <summary>
            /// Both attributes are needed for the method to be callable from page script as
            /// JSInvoker.TVButtonClicked(n).
            /// </summary>
            [Android.Webkit.JavascriptInterface]
            [Export("TVButtonClicked")]
            public void TVButtonClicked(int functionType)
            {
                new System.Threading.Thread(delegate ()
                {
                    List<T_TVBrandCode> codes = context.CurrentTVCodes;
                    int index = context.currentCodeIndex;
                    // The list and index are copied into locals first; with no brand chosen or an
                    // out-of-range index the key press is dropped.
                    if (codes == null || index < 0 || index >= codes.Count)
                        return;
                    T_TVALL tTVALL = IRDBModel.GetTVCode(codes[index].F_CodeID);

                    // The page's integer is cast straight to TVFunctions, and the test command is
                    // built from the selected code's stored code and decode type.
                    string command = IRDeviceModel.CommandMakerForTVTest(tTVALL.F_Code, tTVALL.F_DecodeType, (IRDeviceModel.TVFunctions)functionType);
                    IRDeviceModel irDeviceModel = new IRDeviceModel
                    {
                        deviceID = deviceUID,
                        typeOfSetting = IRDeviceModel.TypeOfSetting.Write,
                        modeOfSetting = IRDeviceModel.ModeOfSetting.NormalTestMode,
                        subDeviceType = IRDeviceModel.SubDeviceType.TV,
                        testModeType = IRDeviceModel.TestModeType.KeyAsCode,
                        commandCode = command

                    };
                    // Test keys go out in NormalTestMode as KeyAsCode. The result is not checked,
                    // so the page gets no success or failure feedback.
                    UAPClient.Instance.ReadModifyIR(irDeviceModel);
                }).Start();
            }
        }
    }
}
