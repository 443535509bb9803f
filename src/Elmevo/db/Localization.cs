/*
 * Stores one route record as a sqlite-net row keyed by ID. Route data, name, identifier, share
 * value, position, distance and login are all held as strings. The full constructor sets every
 * column, and the empty one lets sqlite-net build instances when reading. ToString returns ID, or
 * an empty string when ID is null.
 */
using System;
using SQLite;

namespace Elmevo.db
{
    [AttributeUsage(AttributeTargets.All)]
    public class Localization : Attribute
    {
        [PrimaryKey]
        public string ID { get; set; }
        public string ROUTE { get; set; }
        public string ROUTE_NAME { get; set; }
        public string ROUTE_IDENT { get; set; }
        public string ROUTE_SHARE { get; set; }
        public string POSITION { get; set; }
        public string DISTANCE { get; set; }
        public string LOGIN { get; set; }

        public Localization(string id, string route, string route_name, string route_ident, string route_share, string position, string distance, string login)
        {
            ID = id;
            ROUTE = route;
            ROUTE_NAME = route_name;
            ROUTE_IDENT = route_ident;
            ROUTE_SHARE = route_share;
            POSITION = position;
            DISTANCE = distance;
            LOGIN = login;
        }

        public Localization() { }

        public override string ToString()
        {
            return string.Format("{0}", ID);
        }
    }
}
