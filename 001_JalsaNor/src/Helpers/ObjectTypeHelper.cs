/*
 * Helpers for getting typed values out of loosely typed objects.
 */
using Java.Lang;
using MelsaLix.Models.DbModel;
using System;

namespace JalsaNor.Helpers
{
    public static class ObjectTypeHelper
    {
        public static T Cast<T>(this Java.Lang.Object obj) where T : T_Place
        {
            // Reflection looks for a public property named Instance on obj's runtime type; a
            // missing property, or a value not of type T, gives null.
            var propInfo = obj.GetType().GetProperty("Instance");
            return propInfo == null ? null : propInfo.GetValue(obj, null) as T;
        }
            public static T ReadData<T>(object obj)
        {
            if (obj is T)
                return (T)obj;
            else
            {
                try
                {
                    // ReadData<int>("42") gives 42; a null obj makes ChangeType throw
                    // InvalidCastException, so the result is 0. Other failures, such as
                    // FormatException for "abc", are not caught.
                    return (T)System.Convert.ChangeType(obj, typeof(T));
                }
                catch (InvalidCastException)
                {
                    return default(T);
                }
            }

        }
    }
}
