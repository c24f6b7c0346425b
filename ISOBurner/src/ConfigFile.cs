/*
 * Keeps the program's XML settings in memory. The constructor loads the file at path, or starts an
 * empty config root if there is none. GetValue and SetValue work by XPath, and nothing reaches
 * disk until Save.
 */
using System.IO;
using System.Xml;

namespace COMMON.Config
{
    /// <summary>The program's XML settings, read and written by XPath (for example "config/audiotype").</summary>
    public class ConfigFile
    {
        private readonly string path;
        private readonly XmlDocument doc = new XmlDocument();

        public ConfigFile(string path)
        {
            this.path = path;
            if (File.Exists(path))
                doc.Load(path);
            else
                doc.AppendChild(doc.CreateElement("config"));
        }

        public string GetValue(string xpath, string defaultValue)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            // A missing node and a node with empty text both return the default.
            return node == null || node.InnerText == string.Empty ? defaultValue : node.InnerText;
        }

        public void SetValue(string xpath, string value)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            if (node == null)
            {
                // Only the last step of the XPath is created, directly under the root; for
                // example, config/audiotype adds an audiotype element to config.
                node = doc.CreateElement(xpath.Substring(xpath.LastIndexOf('/') + 1));
                doc.DocumentElement.AppendChild(node);
            }
            node.InnerText = value;
        }

        public void Save()
        {
            doc.Save(path);
        }
    }
}
