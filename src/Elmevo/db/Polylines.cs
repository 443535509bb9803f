using System;

namespace Elmevo.db
{
    /// <summary>
    /// One point of a map route or a single map point: position, name and point type.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class Polylines : Attribute
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
