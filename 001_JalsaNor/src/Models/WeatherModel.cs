/*
 * Data holder for a place's country, city and coordinates, all kept as strings.
 */
namespace JalsaNor.Models
{
    public class WeatherModel
    {
        public string F_Country { get; set; }
        public string F_City { get; set; }
        public string F_Lat { get; set; }
        public string F_Lon { get; set; }
        public string F_CountryCode { get; set; }

    }
}
