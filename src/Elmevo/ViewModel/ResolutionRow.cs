/*
 * Mirrors ResolutionModel's four property names and adds a RowColor; it carries no JSON
 * attributes.
 */
namespace Elmevo.ViewModel
{
    public class ResolutionRow
    {
        public string resolutionId { get; set; }
        public string resolutionTitle { get; set; }
        public string resolutionContent { get; set; }
        public string resolutionDate { get; set; }

        public Color RowColor { get; set; }
    }
}
