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
            var xmlFile = new MemoryStream(data);

            // FileMode.Create overwrites any earlier jagerXml.xml, so only the latest record is
            // kept; the backslash separator is hard-coded.
            var file = new FileStream(path + "\\jagerXml.xml", FileMode.Create, FileAccess.Write);
            xmlFile.CopyTo(file);
            xmlFile.Close();
            file.Close();
        }
    }
}
