/*
 * Builds the names shown for IR remote functions, each entry pairing a function ID with a display
 * name. TV functions use a fixed table of string resources, while DIY names come from JSON stored
 * in the device's F_Extra1, falling back to thirty default names. The Context given to the
 * constructor supplies every resource string, so the lists must be built from an instance made
 * with it.
 */
using Android.Content;
using JalsaNor.Models;
using MelsaLix.Models.DbModel;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace JalsaNor.Models
{
    public class IRFunctionTypeModel
    {
        /// <summary>
        /// Set only by the Context constructor; the parameterless one is used for the list entries,
        /// which never read it.
        /// </summary>
        Context context;
        public string F_Name { get; set; }
        public int F_ID { get; set; }
        public IRFunctionTypeModel(Context context)
        {
            this.context = context;
        }
        public IRFunctionTypeModel()
        {
        }
        public string GetFunctionTypeName(int irType, int id,T_Device device)
        {
            // irType 3 selects the TV table, and any other value selects the DIY names. An ID
            // missing from the TV table throws NullReferenceException on F_Name, while the DIY
            // branch returns null.
            if (irType == 3)
            {
                return GetAllTVFunctionType().Where(x => x.F_ID == id).FirstOrDefault().F_Name;
            }
            else
            {
                return GetAllDIYFunctionType(device).Where(x => x.F_ID == id).FirstOrDefault()?.F_Name;
            }

        }
        public List<IRFunctionTypeModel> GetAllTVFunctionType()
        {
            // Rebuilt on every call. It holds 24 entries with IDs 0 to 24 except 16, not in ID
            // order, and each number is a resource ID passed to GetString.
            List<IRFunctionTypeModel> list = new List<IRFunctionTypeModel>()
            {
                new IRFunctionTypeModel(){F_ID=5,F_Name=context.Resources.GetString(2131624101)},
                new IRFunctionTypeModel(){F_ID=18,F_Name=context.Resources.GetString(2131624099)},
                new IRFunctionTypeModel(){F_ID=2,F_Name=context.Resources.GetString(2131624129)},
                new IRFunctionTypeModel(){F_ID=19,F_Name=context.Resources.GetString(2131624102)},
                new IRFunctionTypeModel(){F_ID=4,F_Name=context.Resources.GetString(2131624318)},
                new IRFunctionTypeModel(){F_ID=0,F_Name=context.Resources.GetString(2131624317)},
                new IRFunctionTypeModel(){F_ID=6,F_Name=context.Resources.GetString(2131624144)},
                new IRFunctionTypeModel(){F_ID=24,F_Name=context.Resources.GetString(2131624053)},
                new IRFunctionTypeModel(){F_ID=22,F_Name=context.Resources.GetString(2131624114)},
                new IRFunctionTypeModel(){F_ID=23,F_Name=context.Resources.GetString(2131624204)},
                new IRFunctionTypeModel(){F_ID=21,F_Name=context.Resources.GetString(2131624304)},
                new IRFunctionTypeModel(){F_ID=20,F_Name=context.Resources.GetString(2131624100)},
                new IRFunctionTypeModel(){F_ID=3,F_Name=context.Resources.GetString(2131623975)},
                new IRFunctionTypeModel(){F_ID=1,F_Name=context.Resources.GetString(2131623976)},
                new IRFunctionTypeModel(){F_ID=17,F_Name=context.Resources.GetString(2131624330)},
                new IRFunctionTypeModel(){F_ID=7,F_Name=context.Resources.GetString(2131624168)},
                new IRFunctionTypeModel(){F_ID=8,F_Name=context.Resources.GetString(2131624301)},
                new IRFunctionTypeModel(){F_ID=9,F_Name=context.Resources.GetString(2131624293)},
                new IRFunctionTypeModel(){F_ID=10,F_Name=context.Resources.GetString(2131624083)},
                new IRFunctionTypeModel(){F_ID=11,F_Name=context.Resources.GetString(2131624078)},
                new IRFunctionTypeModel(){F_ID=12,F_Name=context.Resources.GetString(2131624239)},
                new IRFunctionTypeModel(){F_ID=13,F_Name=context.Resources.GetString(2131624238)},
                new IRFunctionTypeModel(){F_ID=14,F_Name=context.Resources.GetString(2131624062)},
                new IRFunctionTypeModel(){F_ID=15,F_Name=context.Resources.GetString(2131624150)},
                
            };
            return list;
        }
        public List<IRFunctionTypeModel> GetAllDIYFunctionType(T_Device device)
        {
            List<IRFunctionTypeModel> list = new List<IRFunctionTypeModel>()
            {
               };
            try
            {
                // F_Extra1 holds a JSON array of DIYNameModel; a null device or F_Extra1, or text
                // that isn't such JSON, throws, and the catch below fills in the default list.
                var diyNameModelList = JsonConvert.DeserializeObject<List<DIYNameModel>>(device.F_Extra1);
                if (diyNameModelList != null)
                {
                    // Only a list of exactly 30 items is used; any other length leaves the result
                    // empty.
                    if (diyNameModelList.Count == 30)
                    {
                        foreach (DIYNameModel diyModel in diyNameModelList.OrderBy(o=>o.Index))
                        { 
                            // Entries are ordered by Index and keyed by it, so function 7 shows
                            // the Name of the item whose Index is 7.
                            list.Add(new IRFunctionTypeModel() { F_ID = diyModel.Index, F_Name = diyModel.Name });
                        }
                    }
                }
                else
                {
                    // A JSON null gives thirty entries, IDs 0 to 29, each with the lbl_learning
                    // string.
                    for (int i = 0; i < 30; i++)
                    {
                        list.Add(new IRFunctionTypeModel() { F_ID = i, F_Name = context.Resources.GetString(Resource.String.lbl_learning) });
                    }
                }
            }
            catch (System.Exception)
            {
                for (int i = 0; i < 30; i++)
                {
                    list.Add(new IRFunctionTypeModel() { F_ID = i, F_Name = context.Resources.GetString(Resource.String.lbl_learning) });
                }
            }
            return list;
        }
    }
}
