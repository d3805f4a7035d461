/*
 * Supplies the four scene categories, and a helper that marks one of them selected within a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalsaNor.Models
{
    public class SenarioModel
    {
        public int F_ID { get; set; }
        public string F_Name { get; set; }
        public string F_Image { get; set; }
        public bool F_Selected { get; set; }
        /// <summary>
        /// F_ID 0 to 3 match SceneCategory's values; F_Image is a drawable name, the form
        /// ResourceManager.SmartDrawable takes.
        /// </summary>
        public static List<SenarioModel> GetAll()
        {
            List<SenarioModel> list = new List<SenarioModel>()
            {
                new SenarioModel(){F_ID=0,F_Name="کلید و پریز",F_Image="selector_ic_switch",F_Selected=false },
                new SenarioModel(){F_ID=1,F_Name="پرده",F_Image="selector_ic_curtain",F_Selected=false },
                new SenarioModel(){F_ID=2,F_Name="AC",F_Image="selector_ic_ac",F_Selected=false },
                new SenarioModel(){F_ID=3,F_Name="IR",F_Image="selector_ic_remote",F_Selected=false },
            };
            return list;
        }
        public static bool ChangeValue(object value, List<SenarioModel> currentList, int currentId)
        {
            // value must be a boxed bool, or this cast throws InvalidCastException.
            var _val = (Boolean)value;
            // ToList forces the Select, so matching items are changed in place and the caller sees
            // the change through its own list; reassigning currentList affects only the parameter.
            currentList = currentList.Where(c => c.F_ID == currentId).Select(c => { c.F_Selected = _val; return c; }).ToList();
            return true;
        }
    }
}
