/*
 * Wraps a single animal name string behind the Name property.
 */
namespace Elmevo.db {
    public class Animals {
        private string name;

        public string Name {
            get { return name; }
            set { name = value; }
        }
    }
}
