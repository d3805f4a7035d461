/*
 * Lists the languages the app offers, each with a display name in its own script and a code such
 * as "fa", the form LocaleHelper builds a Locale from.
 */
using System.Collections.Generic;

namespace JalsaNor.Models
{
    public class LanguageModel
    {
        public string F_Name { get; set; }
        public string F_Lang { get; set; }
        public static List<LanguageModel> GetAllLanguages()
        {
            List<LanguageModel> list = new List<LanguageModel>()
            {
                new LanguageModel() { F_Name = "English" ,F_Lang="en"},
                new LanguageModel() {F_Lang ="fa", F_Name = "فارسی" },
                new LanguageModel() {F_Lang="ar", F_Name = "عربي" },
            };
            return list;

        }
    }
}
