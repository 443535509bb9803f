/*
 * Writes the XML string as UTF-8 bytes to a file named jagerXml.xml inside the given folder,
 * replacing any earlier file.
 */
using Elmevo.Services;
using System;
using System.IO;
using System.Text;

namespace Epi24Windows.Platforms.UWP
{
    public class UwpJagerXml : IEpiXml
    {
        public void SendXml(string path, string xml)
        {
            var data = Encoding.UTF8.GetBytes(xml);
            var xmlStream = new MemoryStream(data);

            // FileMode.Create truncates an existing file before the copy.
            var file = new FileStream(path + "\\jagerXml.xml", FileMode.Create, FileAccess.Write);
            xmlStream.CopyTo(file);
            xmlStream.Close();
            file.Close();
        }
    }
}
