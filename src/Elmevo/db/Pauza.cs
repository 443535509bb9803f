/*
 * Stores one sqlite-net row keyed by ID with a single PAUZA text value, and the empty constructor
 * serves sqlite-net when reading rows. ToString returns PAUZA, not the key, and gives an empty
 * string when PAUZA is null.
 */
using System;
using System.Linq;
using SQLite;

namespace Elmevo.db
{
    [AttributeUsage(AttributeTargets.All)]
    public class Pauza : Attribute
    {
        [PrimaryKey]
        public string ID { get; set; }
        public string PAUZA { get; set; }

        public Pauza(string id, string pauza)
        {
            ID = id;
            PAUZA = pauza;
        }

        public Pauza() { }

        public override string ToString()
        {
            return string.Format("{0}", PAUZA);
        }
    }
}
