
/*
 * Holds a row of strings, with separate start and end values and hours, a name pair and Cancel,
 * none of them parsed or checked.
 */
namespace Elmevo.ViewModel

{
    public class UsesDistrictsModel
    {
        public string User { get; set; }
        public string Name { get; set; }
        public string Name_Miejsce { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string StartH { get; set; }
        public string EndH { get; set; }
        public string Cancel { get; set; }
    }
}
