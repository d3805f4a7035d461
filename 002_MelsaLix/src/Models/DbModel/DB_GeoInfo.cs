/*
 * Runs read-only lookups over the T_GeoInfo table through the shared DBContext.Instance and
 * returns null instead of throwing when a query fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelsaLix.Models.DbModel
{
	public class DB_GeoInfo
	{
		public static List<T_GeoInfo> GetAllCities()
		{
			try
			{
				DBContext myContext = DBContext.Instance;
				var query = from o in myContext.SqlContext.Table<T_GeoInfo>().ToList() orderby o.F_CityName select o;

				var result = query.ToList();
				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static List<T_GeoInfo> GetAllCitiesByCountryName(String countryName)
		{
			try
			{
				DBContext myContext = DBContext.Instance;
				// The exact country filter and the F_CityName ordering are built on the table
				// query before ToList, whereas GetAllCities loads every row and sorts in memory.
				var query = from o in myContext.SqlContext.Table<T_GeoInfo>().Where(o=>o.F_Country == countryName) orderby o.F_CityName select o;

				var result = query.ToList();
				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}
		public static T_GeoInfo GeoInfo(int Id)
		{
			try
			{
				DBContext myContext = DBContext.Instance;
				var result = myContext.SqlContext.Table<T_GeoInfo>().Where(o => o.F_ID == Id).FirstOrDefault();
				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
