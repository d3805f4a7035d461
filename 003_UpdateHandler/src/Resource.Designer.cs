// Made by tools/make_resources.py from aapt's R.txt; do not edit.
#pragma warning disable 1591

namespace UpdateHandler
{
	public partial class Resource
	{
		public partial class Id
		{
			public const int updateimage_iv = 0x7f030000;
			public const int updateinfo_tv = 0x7f030001;
		}
		public partial class Layout
		{
			public const int activationlayout = 0x7f020000;
			public const int updatelayout = 0x7f020001;
			public const int updatelayoutv = 0x7f020002;
		}
	}
}
