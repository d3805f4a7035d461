#pragma warning disable 1591

namespace MelsaLix
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public Resource()
		{
		}

		public class Attribute
		{
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			private Attribute()
			{
			}
		}

		public class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public static int bwicloudy = 2130837504;
			
			// aapt resource value: 0x7f020001
			public static int bwicloudygusts = 2130837505;
			
			// aapt resource value: 0x7f020002
			public static int bwicloudywindy = 2130837506;
			
			// aapt resource value: 0x7f020003
			public static int bwidaycloudy = 2130837507;
			
			// aapt resource value: 0x7f020004
			public static int bwidaysunny = 2130837508;
			
			// aapt resource value: 0x7f020005
			public static int bwidaysunnyovercast = 2130837509;
			
			// aapt resource value: 0x7f020006
			public static int bwifog = 2130837510;
			
			// aapt resource value: 0x7f020007
			public static int bwihail = 2130837511;
			
			// aapt resource value: 0x7f020008
			public static int bwilightning = 2130837512;
			
			// aapt resource value: 0x7f020009
			public static int bwina = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public static int bwinightclear = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public static int bwinightcloudy = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public static int bwirainmix = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public static int bwishowers = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public static int bwisnow = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public static int bwisnowflakecold = 2130837519;
			
			// aapt resource value: 0x7f020010
			public static int bwisprinkle = 2130837520;
			
			// aapt resource value: 0x7f020011
			public static int bwistormshowers = 2130837521;
			
			// aapt resource value: 0x7f020012
			public static int bwithunderstorm = 2130837522;
			
			// aapt resource value: 0x7f020013
			public static int bwitornado = 2130837523;
			
			// aapt resource value: 0x7f020014
			public static int wicloudy = 2130837524;
			
			// aapt resource value: 0x7f020015
			public static int wicloudygusts = 2130837525;
			
			// aapt resource value: 0x7f020016
			public static int wicloudywindy = 2130837526;
			
			// aapt resource value: 0x7f020017
			public static int widaycloudy = 2130837527;
			
			// aapt resource value: 0x7f020018
			public static int widaysunny = 2130837528;
			
			// aapt resource value: 0x7f020019
			public static int widaysunnyovercast = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public static int wifog = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public static int wihail = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public static int wilightning = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public static int wina = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public static int winightclear = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public static int winightcloudy = 2130837535;
			
			// aapt resource value: 0x7f020020
			public static int wirainmix = 2130837536;
			
			// aapt resource value: 0x7f020021
			public static int wishowers = 2130837537;
			
			// aapt resource value: 0x7f020022
			public static int wisnow = 2130837538;
			
			// aapt resource value: 0x7f020023
			public static int wisnowflakecold = 2130837539;
			
			// aapt resource value: 0x7f020024
			public static int wisprinkle = 2130837540;
			
			// aapt resource value: 0x7f020025
			public static int wistormshowers = 2130837541;
			
			// aapt resource value: 0x7f020026
			public static int withermometer = 2130837542;
			
			// aapt resource value: 0x7f020027
			public static int withunderstorm = 2130837543;
			
			// aapt resource value: 0x7f020028
			public static int witornado = 2130837544;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}
		
		public class String
		{
			
			// aapt resource value: 0x7f030001
			public static int app_name = 2130903041;
			
			// aapt resource value: 0x7f030000
			public static int hello = 2130903040;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
