/*
 * Holds one country's name, code, flag and dial code.
 */
namespace JalsaNor.Models
{
    public class CountryModel
    {
        public CountryModel()
        {
        }

        public string name { get; set; }

        public string code { get; set; }

        public string flag { get; set; }

        public string dial_code { get; set; }

        /// <summary>
        /// Rebuilt on every read as flag, name and dial code joined by single spaces; a null part
        /// adds nothing.
        /// </summary>
        public string listitem
        {
            get
            {
                return flag + " " + name + " " + dial_code;
            }
        }

    }
}
