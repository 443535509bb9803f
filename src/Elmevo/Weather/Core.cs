using System;
using System.Threading.Tasks;

namespace Elmevo.Weather
{
    /// <summary>
    /// Builds the weather provider's queries (base address from Settings.WeatherAddress) and maps
    /// its replies onto Weather. A reply without the expected parts gives null.
    /// </summary>
    public class Core
    {
        public static async Task<Weather> GetWeather(string lat, string lng)
        {
            string queryString = Constants.Settings.WeatherAddress + "data/2.5/weather?lat=" + lat + "&lon=" + lng + "&units=metric&lang=pl";

            dynamic results = await DataService.getDataFromService(queryString);

            if (results == null || results["weather"] == null)
                return null;

            // Sunrise and sunset come as local date-times, which the JSON reader already turns
            // into DateTime values.
            return new Weather
            {
                Title = (string)results["name"],
                Temperature = (string)results["main"]["temp"] + " °C",
                Wind = (string)results["wind"]["speed"] + " m/s",
                Humidity = (string)results["main"]["humidity"] + " %",
                Visibility = (string)results["weather"][0]["description"],
                Sunrise = (DateTime)results["sys"]["sunrise"],
                Sunset = (DateTime)results["sys"]["sunset"]
            };
        }

        public static async Task<Weather> GetMoonRiseMoonSet(string lat, string lng)
        {
            string queryString = Constants.Settings.WeatherAddress + "astronomy?lat=" + lat + "&lon=" + lng;

            dynamic results = await DataService.getDataFromService(queryString);

            if (results == null || results["moonrise"] == null)
                return null;

            return new Weather
            {
                MoonRise = (string)results["moonrise"],
                MoonSet = (string)results["moonset"]
            };
        }
    }
}
