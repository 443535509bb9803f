/*
 * Declares one contract for sending an XML string to a given path.
 */
namespace Elmevo.Services
{
    public interface IEpiXml
    {
        void SendXml(string path, string xml);
    }
}
