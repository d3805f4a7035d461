/*
 * Handles the SMS verification step for the mobile number passed as "Value". It requests a code,
 * then sends the six-digit entry to the server for checking. Code requests are rate-limited
 * through a stored try counter and time from StorageHelper. A counter above 3 blocks further
 * requests until one hour after its stored time, and then the counter resets to 1. After each
 * request a 360-second countdown is appended to tvContent. When the countdown ends, the trailing
 * text becomes a clickable span that requests again under the same rules. Server responses come
 * through APIClient events that are subscribed in OnStart and removed in OnStop. A match moves on
 * to PasswordActivity, and a mismatch shakes and clears the pin field.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using System;
using Android.Widget;
using Java.Lang;
using JalsaNor.Controller.Base;
using MelsaLix.Models.APIModel;
using static JalsaNor.Objects.CustomToolbar;
using JalsaNor.Helpers;
using JalsaNor.Handlers;
using JalsaNor.Objects;
using System.Threading;
using Android.Content;
using System.Timers;
using Android.Views.Animations;
using MelsaLix;

namespace JalsaNor.Controller
{
	[Activity(Label = "ValidateCodeActivity", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize)]
	public class ValidateCodeActivity : BaseActivity, ITextWatcher, IOnToolbarClick
	{
		TouchableSpan touchable = new TouchableSpan();
		TextView tvContent, tvError;
		int countSeconds;
		System.Timers.Timer time;
		PinEdittext etpin;
		SpannableString wordTwo;

		LinearLayout llToolbar, llLoader;
		CustomToolbar toolbar;

		string mobile, origin;
		CloseKeyboard closeKeyboard;

        CustomLoader loader;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			mobile = Intent.GetStringExtra("Value");
			origin = Intent.GetStringExtra("origin");
			SetContentView(Resource.Layout.validate_code);

            closeKeyboard = new CloseKeyboard(this);
            closeKeyboard.setupUI(FindViewById<LinearLayout>(Resource.Id.root));

			toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back);
            loader = new CustomLoader(this);
            
			FindView();
            WriteMessage();

            // The resend link applies the same limit as OnCreate. Starting from no stored counter,
            // sends happen with the counter going null to 1, then 1 to 2, 2 to 3 and 3 to 4. The
            // fifth attempt shows the more3 text until an hour has passed. Unlike OnCreate, this
            // handler also restarts the countdown itself.
            touchable.Click += v =>
            {
            
                var checkTry = StorageHelper.GetVerificationCodeTry();

                if (checkTry == null)
                {
                    StorageHelper.SetVerificationCodeTry(1);

                    MelsaLix.APIClient.Instance.GetVerificationCodeRequest(mobile);
                    
                    StartTimer();
                }
                else
                {
                    if (checkTry.Value.Item2 <= 3)
                    {
                        StorageHelper.SetVerificationCodeTry(checkTry.Value.Item2 + 1);
                        
                        MelsaLix.APIClient.Instance.GetVerificationCodeRequest(mobile);
                        
                        StartTimer();
                    }
                    else
                    {
                        if (checkTry.Value.Item1.AddHours(1) <= System.DateTime.UtcNow)
                        {
                            StorageHelper.SetVerificationCodeTry(1);
                        
                            MelsaLix.APIClient.Instance.GetVerificationCodeRequest(mobile);
                            
                            StartTimer();
                        }
                        else
                        {
                            tvContent.Text = Resources.GetString(Resource.String.more3);
                        }
                    }
                }
            };

            TypefaceUtil typeface = new TypefaceUtil(this);
            typeface.setFontTest(false, null);
                
			Listeners();

            // These checks repeat the rules above without starting the countdown, because the
            // thread launched in WriteMessage decides whether to start it.
            var x = StorageHelper.GetVerificationCodeTry();

            if (x == null)
            {
                StorageHelper.SetVerificationCodeTry(1);
                MelsaLix.APIClient.Instance.GetVerificationCodeRequest(mobile);
            }
            else
            {
                if (x.Value.Item2 <= 3)
                {
                    StorageHelper.SetVerificationCodeTry(x.Value.Item2 + 1);
                    MelsaLix.APIClient.Instance.GetVerificationCodeRequest(mobile);
                }
                else
                {
                    if (x.Value.Item1.AddHours(1) <= DateTime.UtcNow)
                    {
                        StorageHelper.SetVerificationCodeTry(1);
                        MelsaLix.APIClient.Instance.GetVerificationCodeRequest(mobile);
                    }
                    else
                    {
                        tvContent.Text = Resources.GetString(Resource.String.more3);
                    }
                }
            }
		}

		/// <summary>
		/// On success the number and origin are forwarded to PasswordActivity, and this screen
		/// finishes so it cannot be returned to with the back button.
		/// </summary>
		private void Instance_ServerCheckVerificationCodeResponseEvent(object source, ServerResponseEvent e)
		{
           
            var serverMessage = e.GetInfo();
            switch (serverMessage.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Successful:
                    Intent intent = new Intent(this, typeof(PasswordActivity));
                    intent.PutExtra("MobileNumber", mobile);
                    intent.PutExtra("Origin", origin);
                    StartActivity(intent);
                    Finish();
                    break;
                case ServerMessageModel.ServerResponseCode.VerificationCodeDontMatch:
                    etpin.StartAnimation(AnimationUtils.LoadAnimation(this, Resource.Animation.shake));
                    etpin.hasError = true;
                    tvError.Visibility = Android.Views.ViewStates.Visible;
                    // Clearing the pin after 2000 ms fires AfterTextChanged with length 0, which
                    // resets hasError. tvError stays visible until the next character is typed.
                    Handler h = new Handler();
                    h.PostDelayed(() =>
                    {
                        etpin.Text = "";
                    }, 2000);
                    break;
                case ServerMessageModel.ServerResponseCode.ServerError:
                    // Server errors are pushed to the UI thread because the event may be raised
                    // elsewhere.
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(NordaDor.ErrorType.ServerError);
                    });
                    break;
            }
		}
	
		/// <summary>
		/// Handles the response to a code request. A VerificationCodeDontMatch code here replaces
		/// the message with the more2 text.
		/// </summary>
		private void Instance_ServerGetVerificationCodeResponseEvent(object source, ServerResponseEvent e)
		{
			var serverMessage = e.GetInfo();
			switch (serverMessage.ResponseCode)
			{
				case ServerMessageModel.ServerResponseCode.VerificationCodeDontMatch:
                    tvContent.Text = this.Resources.GetString(Resource.String.more2);
					break;
				case ServerMessageModel.ServerResponseCode.ServerError:
					RunOnUiThread(() =>
					{
                        loader.ShowError(NordaDor.ErrorType.ServerError);
						// Stopping the timer on a server error freezes the countdown, and the
						// resend span is never attached.
						time.Stop();
					});
                break;
			}
		}

		private void WriteMessage()
		{
			// The mobile number sits between the two parts of the more1 message.
			SpannableString wordOne = new SpannableString(this.Resources.GetString(Resource.String.more1) + mobile + this.Resources.GetString(Resource.String.more1part2));
            tvContent.SetText(wordOne.ToString(), TextView.BufferType.Normal);

			// wordTwo is kept as a field so that Time_Elapsed can later attach the clickable span
			// to this same text.
			wordTwo = new SpannableString(this.Resources.GetString(Resource.String.more));
			tvContent.Append(wordTwo);

			// LinkMovementMethod is needed for the span added later to receive taps.
			tvContent.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;

			System.Threading.Thread thread = new System.Threading.Thread(ThreadStart);
			thread.Start();

            // The countdown starts unless the counter is above 3 and less than an hour has passed
            // since its stored time. StartTimer posts its UI change through RunOnUiThread, so it
            // can run on this thread.
            void ThreadStart(){
                var checkTry = StorageHelper.GetVerificationCodeTry();

                if (checkTry == null)
                {
                    StartTimer();
                }
                else
                {
                    if (checkTry.Value.Item2 <= 3)
                    {
                        StartTimer();
                    }
                    else
                    {
						if (checkTry.Value.Item1.AddHours(1) <= DateTime.UtcNow)
						{
                            StartTimer();
                        }
                    }
                }
            }
		}

		private void StartTimer()
		{
			// 360 ticks of 1000 ms each give a six-minute wait before a resend is possible.
			countSeconds = 360;

			if (countSeconds == 360)
			{
				RunOnUiThread(() =>
				{
					// The suffix "(360)" is exactly five characters, which Time_Elapsed depends on
					// when it strips and replaces it.
					tvContent.Append("(360)");
				});
			}

			// Elapsed on a System.Timers.Timer runs on a thread-pool thread, so all view changes
			// in Time_Elapsed go through RunOnUiThread.
			time = new System.Timers.Timer();
			time.Interval = 1000;
			time.Elapsed += Time_Elapsed;
			time.Start();
			// clickable is set back to true only when the countdown reaches zero.
			touchable.clickable = false;
		
		}

		private void Time_Elapsed(object sender, ElapsedEventArgs e)
		{
			countSeconds--;

			RunOnUiThread(() =>
			{
				// At zero the message is rebuilt without the counter, and the span covers the
				// whole of wordTwo so that the entire trailing text responds to taps.
				if (countSeconds == 0)
				{
					time.Stop();
					RunOnUiThread(() =>
					{
						SpannableString wordOne = new SpannableString(Resources.GetString(Resource.String.more1) + mobile + Resources.GetString(Resource.String.more1part2));
						tvContent.SetText(wordOne.ToString(), TextView.BufferType.Normal);

						wordTwo.SetSpan(touchable, 0, wordTwo.Length(), SpanTypes.ExclusiveExclusive);
						tvContent.Append(wordTwo);
					});
					touchable.clickable = true;
				}
				if (countSeconds > 0)
				{
					RunOnUiThread(() =>
					{
						// The last five characters are always the previous "(ddd)" suffix. The
						// "000" format pads the number to keep that width, so 59 becomes "(059)".
						tvContent.Text = tvContent.Text.Remove(tvContent.Text.Length - 5, 5);
						tvContent.Append("(" + countSeconds.ToString("000") + ")");
					});
				}
			});
		}

		public void AfterTextChanged(IEditable s)
		{
			// Only an entry of exactly six characters is sent. The result arrives later through
			// the check-code event.
			if (etpin.Text.Length == 6)
			{
                MelsaLix.APIClient.Instance.CheckVerificationCodeRequest(mobile, etpin.Text);
			} else
			{
				if(etpin.Text.Length == 0)
				{
					etpin.hasError = false;
				}
				if(etpin.Text.Length > 0)
				{
					tvError.Visibility = Android.Views.ViewStates.Invisible;
				}
			}
        }

		public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
		{
			
		}

		public void OnTextChanged(ICharSequence s, int start, int before, int count)
		{
			
		}

		private void FindView()
		{
			llToolbar = FindViewById<LinearLayout>(Resource.Id.toolbar);
            // toolbar and loader are created in OnCreate before FindView runs, because they are
            // added to their containers here.
            llToolbar.AddView(toolbar);

			tvContent = FindViewById<TextView>(Resource.Id.tvContent);
			tvError = FindViewById<TextView>(Resource.Id.tvError);
			etpin = FindViewById<PinEdittext>(Resource.Id.etpin);

			llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
			llLoader.AddView(loader);
		}

		private void Listeners()
		{
			etpin.AddTextChangedListener(this);
		}

		protected override void OnStop()
		{
			base.OnStop();
			// Unsubscribing in OnStop balances the subscriptions in OnStart. Responses that arrive
			// while the screen is stopped are ignored, and each restart adds only one handler.
			MelsaLix.APIClient.Instance.ServerGetVerificationCodeResponseEvent -= Instance_ServerGetVerificationCodeResponseEvent;
            MelsaLix.APIClient.Instance.ServerCheckVerificationCodeResponseEvent -= Instance_ServerCheckVerificationCodeResponseEvent;
		}

		protected override void OnStart()
		{
			base.OnStart();
            MelsaLix.APIClient.Instance.ServerCheckVerificationCodeResponseEvent += Instance_ServerCheckVerificationCodeResponseEvent;
            MelsaLix.APIClient.Instance.ServerGetVerificationCodeResponseEvent += Instance_ServerGetVerificationCodeResponseEvent;
		}

		public void leftIconClicked()
		{
			Finish();
		}

        public void rightIconClicked()
        {
           
        }

        public void rightIcon2Clicked()
        {
            
        }
    }
}
