/*
 * Holds one message: title, id, body text, a DATA_DO date and three links, each paired with a
 * description. Every field is text except the date.
 */
using System;

namespace Elmevo.db {
    public class Komunikaty {
        public string TYTUL { get; set; }
        public string ID_INFO { get; set; }
        public string INFO { get; set; }
        public DateTime DATA_DO { get; set; }
        public string Link1 { get; set; }
        public string Link1Desc { get; set; }
        public string Link2 { get; set; }
        public string Link2Desc { get; set; }
        public string Link3 { get; set; }
        public string Link3Desc { get; set; }
    }
}
