/*
 * Holds a person's name, email, location IDs and birth date for the API.
 */
using System;

namespace MelsaLix.Models.APIModel
{
    public class CUModel
    {
        #region Properties
        public string F_Name { get; set; }

        public string F_LastName { get; set; }

        public int F_CountryID { get; set; }

        public int F_ProvinceID { get; set; }

        public int F_CityID { get; set; }

        public string F_Email { get; set; }

        /// <summary>
        /// Nullable, so a missing birth date stays null instead of DateTime.MinValue.
        /// </summary>
        public DateTime? BirthDate { get; set; }
        #endregion
    } 
}
