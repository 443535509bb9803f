/*
 * A plain display row whose counts are all strings, so nothing here checks that done plus left
 * equals planned.
 */
namespace Elmevo.ViewModel
{
    public class PlanModel
    {
        public string No { get; set; }
        public string Animal { get; set; }
        public string CountPlanned { get; set; }
        public string CountDone { get; set; }
        public string CountLeft { get; set; }
        public Color Color { get; set; }
    }
}
