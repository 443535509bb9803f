namespace Elmevo.db {
    /// <summary>
    /// Hunting ground of the picker: its number, name and border guard e-mail.
    /// </summary>
    public class NoOldTemp {
        private string no;
        private string name;
        private string mail;

        public string No {
            get { return no; }
            set { no = value; }
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public string Mail {
            get { return mail; }
            set { mail = value; }
        }
    }
}
