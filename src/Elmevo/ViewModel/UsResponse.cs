/*
 * A status plus a tab array whose entries carry one nullable string, us_nazwa.
 */
namespace Elmevo.ViewModel
{
    public class UsResponse
    {
        public string status { get; set; }
        public UsModel[] tab { get; set; }
    }

    public class UsModel
    {
        public string? us_nazwa { get; set; }
    }
}
