/*
 * Stores one row of app settings in sqlite-net, keyed by ID. The row holds a login, a password, a
 * last value, theme, address, an int FIRST and many options kept as strings. The full constructor
 * assigns every column except LAST_DISTRICT, which stays null until it is set directly. The empty
 * constructor lets sqlite-net create the object when it reads rows. Because most columns are
 * strings, any flag or interval stored here must be parsed by the code that reads it.
 */
using System;
using System.Linq;
using SQLite;

namespace Elmevo.db
{
    [AttributeUsage(AttributeTargets.All)]
    public class Settings : Attribute
    {
        [PrimaryKey]
        public string ID { get; set; }
        public string LOGIN { get; set; }
        public string PASSWORD { get; set; }
        public string LAST { get; set; }
        public string THEME { get; set; }
        public string ADDRESS { get; set; }
        /// <summary>
        /// FIRST is the only non-string column, and it is 0 on a newly built object until it is
        /// assigned.
        /// </summary>
        public int FIRST { get; set; }
        public string WPIS_OLD { get; set; }
        public string WPIS_NEW { get; set; }
        public string ODSTRZALY_JEDNOZNACZNE { get; set; }
        public string STRAZ_GRANICZNA { get; set; }
        public string POWIADOM_LOWCZEGO { get; set; }
        public string CZAS_ZMIANY { get; set; }
        public string DOKLADNA_GODZINA { get; set; }
        public string NAZWISKO_SZTYWNE { get; set; }
        public string WPIS { get; set; }
        public string PLAN { get; set; }
        public string DISTRICTS { get; set; }
        public string CONFIGURATION_TYPE { get; set; }
        public string CONFIGURATION_INTERVAL { get; set; }
        public string CONFIGURATION_YOU { get; set; }
        public string CONFIGURATION_LINE { get; set; }
        public string CONFIGURATION_GROUP { get; set; }
        public string REGULATIONS { get; set; }
        /// <summary>
        /// This column is not among the constructor parameters, so only direct assignment fills it.
        /// </summary>
        public string LAST_DISTRICT { get; set; }
        public string SMS { get; set; }
        public string ShowFinancialInfo { get; set; }
        public string BlokujCzasPoPolowaniu { get; set; }

        /// <summary>
        /// The parameters list address before theme, the reverse of the property order, so callers
        /// must follow this parameter list and not the property order. With 27 parameters, nearly
        /// all strings, a swapped pair still compiles and its values land in each other's columns.
        /// </summary>
        public Settings(string id, string login, string password, string last, string address, string theme, int first, string wpis_old, string wpis_new, string odstrzaly_jednoznaczne, string straz_graniczna, string powiadom_lowczego, string czas_zmiany, string dokladna_godzina, string nazwisko_sztywne, string wpis, string plan, string districts, string configuration_type, string configuration_interval, string configuration_you, string configuration_line, string configuration_group, string regulations, string sms, string showFinancialInfo, string blokujCzasPoPolowaniu)
        {
            ID = id;
            LOGIN = login;
            PASSWORD = password;
            LAST = last;
            ADDRESS = address;
            THEME = theme;
            FIRST = first;
            WPIS_OLD = wpis_old;
            WPIS_NEW = wpis_new;
            ODSTRZALY_JEDNOZNACZNE = odstrzaly_jednoznaczne;
            STRAZ_GRANICZNA = straz_graniczna;
            POWIADOM_LOWCZEGO = powiadom_lowczego;
            CZAS_ZMIANY = czas_zmiany;
            DOKLADNA_GODZINA = dokladna_godzina;
            NAZWISKO_SZTYWNE = nazwisko_sztywne;
            WPIS = wpis;
            PLAN = plan;
            DISTRICTS = districts;
            CONFIGURATION_TYPE = configuration_type;
            CONFIGURATION_INTERVAL = configuration_interval;
            CONFIGURATION_YOU = configuration_you;
            CONFIGURATION_LINE = configuration_line;
            CONFIGURATION_GROUP = configuration_group;
            REGULATIONS = regulations;
            SMS = sms;
            ShowFinancialInfo = showFinancialInfo;
            BlokujCzasPoPolowaniu = blokujCzasPoPolowaniu;
        }

        public Settings() { }

        public override string ToString()
        {
            // Joins LOGIN, PASSWORD and LAST with newline characters into three lines, and a null
            // value gives an empty line.
            return string.Format("{0}\n{1}\n{2}", LOGIN, PASSWORD, LAST);
        }
    }
}
