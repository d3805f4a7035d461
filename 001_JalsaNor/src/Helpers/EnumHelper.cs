using System;

namespace JalsaNor.Helpers
{
    public static class EnumHelper
    {
        /// <summary>
        /// The enum member with this number, as requestCode.GetEnum&lt;NordaDor.RequestCode&gt;().
        /// </summary>
        public static T GetEnum<T>(this int value) where T : Enum
        {
            return (T)Enum.ToObject(typeof(T), value);
        }
    }
}
