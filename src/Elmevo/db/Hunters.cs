namespace Elmevo.db {
    /// <summary>
    /// Picker item wrapper holding a single hunter name.
    /// </summary>
    public class Hunters {
        private string name;

        public string Name {
            get { return name; }
            set { name = value; }
        }

        // The suggestion lists show the hunter by name.
        public override string ToString() => Name;
    }
}
