/*
 * Maps a T_GeoInfo row for sqlite-net, holding a city with its country and coordinates.
 */
using SQLite;
using System.Net.Http;

namespace MelsaLix.Models.DbModel
{
    [Table("T_GeoInfo")]
    public class T_GeoInfo
    {
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID
        {
            get;
            set;
        }
        [Column("F_CityName")]
        public string F_CityName
        {
            get;
            set;
        }
        /// <summary>
        /// Latitude and longitude are kept as strings, so callers must parse them before any
        /// numeric use.
        /// </summary>
        [Column("F_Lat")]
        public string F_Lat
        {
            get;
            set;
        }
        [Column("F_Long")]
        public string F_Long
        {
            get;
            set;
        }

        [Column("F_Country")]
        public string F_Country
        {
            get;
            set;
        }
       
        #region Method
        /// <summary>
        /// Formatting the object as text gives the city name, which is null if F_CityName was never
        /// set.
        /// </summary>
        public override string  ToString()
        {
 	        return F_CityName;
        }
        #endregion


    }
}
