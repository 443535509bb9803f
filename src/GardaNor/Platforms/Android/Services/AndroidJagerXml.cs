/*
 * Saves the XML text to jagerXml.xml in the given folder, or in local application data when no
 * folder is given.
 */
using Android.Webkit;
using Elmevo.Services;

namespace GardaNor.Platforms.Android.Services
{
    public class AndroidJagerXml : IEpiXml
    {
        public void SendXml(string path, string xml)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }

            string docPath = Path.Combine(path, "jagerXml.xml");
            // Overwrites any existing file.
            File.WriteAllText(docPath, xml);
        }
    }
}
