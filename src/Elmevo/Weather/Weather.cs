using System;

namespace Elmevo.Weather
{
    /// <summary>
    /// Holds one weather reading for display: text fields for the top section and sun and moon
    /// times for the details.
    /// </summary>
    public class Weather
    {
        //info to display (up)
        public string Title { get; set; }
        public string Temperature { get; set; }
        public string Wind { get; set; }
        public string Humidity { get; set; }
        public string Visibility { get; set; }

        //details to display (down)
        public DateTime Sunrise { get; set; }
        public DateTime Sunset { get; set; }
        public String MoonRise { get; set; }
        public String MoonSet { get; set; }

        /// <summary>
        /// Text fields start as a single space rather than null; Sunrise and Sunset keep DateTime's
        /// default value, and the moon fields stay null.
        /// </summary>
        public Weather()
        {
            Title = " ";
            Temperature = " ";
            Wind = " ";
            Humidity = " ";
            Visibility = " ";
        }
    }

}
