/*
 * Holds two string properties, id and id_zgloszenia, with no logic.
 */
namespace Elmevo.Services
{
    public class ZipodResponse
    {
        public string id { get; set; }
        public string id_zgloszenia { get; set; }
    }
}
