// Stand-in for the PlistCS reader the studio ships (the studio's shared library, not shipped with the project): reads
// XML property lists: dict -> Dictionary<string, object>, array -> List<object>, string, integer (int, else long),
// real (double), true/false (bool), date (DateTime), data (byte[]).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace PlistCS
{
    public static class Plist
    {
        public static object readPlistSource(string source)
        {
            return readPlist(Encoding.UTF8.GetBytes(source));
        }

        public static object readPlist(string path)
        {
            return readPlist(File.ReadAllBytes(path));
        }

        public static object readPlist(byte[] data)
        {
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            using (var reader = XmlReader.Create(new MemoryStream(data), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                doc.Load(reader);
            XmlNode root = doc.DocumentElement;
            if (root == null) return null;
            if (root.Name == "plist") root = FirstElement(root);
            return root == null ? null : Parse(root);
        }

        static XmlNode FirstElement(XmlNode node)
        {
            foreach (XmlNode c in node.ChildNodes) if (c.NodeType == XmlNodeType.Element) return c;
            return null;
        }

        static object Parse(XmlNode node)
        {
            switch (node.Name)
            {
                case "dict":
                    var dict = new Dictionary<string, object>();
                    string key = null;
                    foreach (XmlNode c in node.ChildNodes)
                    {
                        if (c.NodeType != XmlNodeType.Element) continue;
                        if (c.Name == "key") key = c.InnerText;
                        else if (key != null) { dict[key] = Parse(c); key = null; }
                    }
                    return dict;
                case "array":
                    var list = new List<object>();
                    foreach (XmlNode c in node.ChildNodes) if (c.NodeType == XmlNodeType.Element) list.Add(Parse(c));
                    return list;
                case "string": return node.InnerText;
                case "integer":
                    long l = long.Parse(node.InnerText.Trim(), CultureInfo.InvariantCulture);
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                case "real": return double.Parse(node.InnerText.Trim(), CultureInfo.InvariantCulture);
                case "true": return true;
                case "false": return false;
                case "date": return DateTime.Parse(node.InnerText.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                case "data": return Convert.FromBase64String(node.InnerText.Trim());
                default: throw new FormatException("PlistCS: unsupported plist element <" + node.Name + ">");
            }
        }
    }
}
