/*
 * Renders one selectable room row: a label and a checkbox whose state mirrors whether the room
 * name is in the shared static list AddHomeController.tempRooms. The constructor builds the row
 * and presets the checkbox from that list. Only then does it attach itself as listener, so the
 * preset never edits the list. Later user toggles add or remove the name.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Javax.Xml.Datatype;
using JalsaNor.Controller;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;


namespace JalsaNor.Objects
{
	public class DefaultRoom : RelativeLayout, CompoundButton.IOnCheckedChangeListener
	{
		AddHomeController mActivity;
		float screenDensity;
		String roomName;
		CheckBox checkBox;
		TextView textView;

		public DefaultRoom(AddHomeController activity, String mRoomName) : base(activity)
		{
			mActivity = activity;
			roomName = mRoomName;

			screenDensity = Resources.DisplayMetrics.Density;
			SetBackgroundColor(Color.White);
			InitView();
			checkBox.SetOnCheckedChangeListener(this);
		}
		/// <summary>
		/// The checkbox Tag holds the untranslated room name, so the list stores raw names even
		/// when the label is translated. The Contains checks keep each name in the list at most
		/// once.
		/// </summary>
		public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
		{
			if (isChecked)
			{
				if (!AddHomeController.tempRooms.Contains(buttonView.Tag.ToString()))
				{
					AddHomeController.tempRooms.Add(buttonView.Tag.ToString());
				}
			}
			else
			{
				if (AddHomeController.tempRooms.Contains(buttonView.Tag.ToString()))
				{
					AddHomeController.tempRooms.Remove(buttonView.Tag.ToString());
				}
			}
		}

		private void InitView()
		{
			View view = LayoutInflater.FromContext(mActivity).Inflate(Resource.Layout.default_room, this);

			FindView(view);

			// Looks the room name up as a text resource in the stored language. A blank result
			// counts as no translation, so the raw name is shown while the Tag still receives the
			// blank lookup result.
			string translatedName = ResourceManager.getTextViewStringFromResources(roomName, mActivity, StorageHelper.GetLanguage());

			if (string.IsNullOrEmpty(translatedName) || string.IsNullOrWhiteSpace(translatedName))
			{
				textView.Tag = ResourceManager.getTextViewStringFromResources(roomName, mActivity, StorageHelper.GetLanguage());

				textView.Text = roomName;
			}
			else
			{
				textView.Text = ResourceManager.getTextViewStringFromResources(roomName, mActivity, StorageHelper.GetLanguage());

				textView.Tag = ResourceManager.getTextViewStringFromResources(roomName, mActivity, StorageHelper.GetLanguage());
			}

			// The typeface is chosen from the raw room name, not from the translated text.
			textView.Typeface = TypefaceUtil.GetTypeFace(roomName);

			if (AddHomeController.tempRooms.Contains(roomName))
			{
				checkBox.Checked = true;
			}
			else
			{
				checkBox.Checked = false;
			}

			checkBox.Tag = roomName;
		}



		private void FindView(View view)
		{
			textView = view.FindViewById<TextView>(Resource.Id.textView);

			checkBox = view.FindViewById<CheckBox>(Resource.Id.checkBoxShare);
		}
	}
}
