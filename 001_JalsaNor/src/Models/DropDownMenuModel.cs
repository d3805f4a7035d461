/*
 * Describes one drop-down menu entry as a title and a drawable id, and builds the fixed entry list
 * from the app's string resources.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace JalsaNor.Models
{
    public class DropDownMenuModel
    {
        public string title { get; set; }

        public int iconRes { get; set; }

        /// <summary>
        /// Returns a new list on each call, with Share first and Delete second, both titles looked
        /// up through the given context.
        /// </summary>
        public static List<DropDownMenuModel> getLsit(Context context)
        {
            List<DropDownMenuModel> list = new List<DropDownMenuModel>();
            list.Add(new DropDownMenuModel() {title = context.Resources.GetString(Resource.String.Share),iconRes = Resource.Drawable.share_icon});
            list.Add(new DropDownMenuModel() {title = context.Resources.GetString(Resource.String.Delete) ,iconRes = Resource.Drawable.share_icon});
            return list;

        }
        
    }
}
