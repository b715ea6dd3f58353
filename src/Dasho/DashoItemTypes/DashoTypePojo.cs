/*
 * Holds an index, a name, an identifier and an optional XML payload for a dasho type, and converts
 * them to and from a DashoType XML element. The constructor either creates a random identifier or
 * derives one from the index. LoadXml overwrites only the fields whose attributes are present and
 * takes the first child node as the payload. GetXmlElement writes the three attributes and copies
 * the payload into the target document.
 */
using System;
using System.Xml;

namespace Dasho.DashoItemTypes
{
    class DashoTypePojo
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string GUID { get; set; }
        public XmlElement XmlEle { get; set; }

        public DashoTypePojo()
        {
        }

        /// <summary>
        /// When generateGUID is false, the identifier is MainTypes followed by the index. For
        /// example, id 3 gives MainTypes3, so two instances with the same index get the same
        /// identifier.
        /// </summary>
        public DashoTypePojo(int id, string name, XmlElement xml = null, bool generateGUID = false)
        {
            this.Index = id;
            this.Name = name;
            this.XmlEle = xml;
            if (generateGUID)
            {
                this.GUID = Guid.NewGuid().ToString();
                return;
            }
            this.GUID = "MainTypes" + this.Index.ToString();
        }

        public DashoTypePojo LoadXml(XmlElement ele)
        {
            if (ele.HasAttribute("Index"))
            {
                this.Index = int.Parse(ele.Attributes["Index"].Value);
            }
            if (ele.HasAttribute("GUID"))
            {
                this.GUID = ele.Attributes["GUID"].Value;
            }
            if (ele.HasAttribute("Name"))
            {
                this.Name = ele.Attributes["Name"].Value;
            }
            if (ele.HasChildNodes)
            {
                // Only the first child node is kept, and the cast requires that node to be an
                // element.
                this.XmlEle = (XmlElement)ele.ChildNodes[0];
            }
            return this;
        }

        public XmlElement GetXmlElement(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement("DashoType");
            XmlAttribute attribute = doc.CreateAttribute("Index");
            attribute.Value = this.Index.ToString();
            element.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("GUID");
            // GUID and Name must be non-null here, because ToString is called on both.
            attribute.Value = this.GUID.ToString();
            element.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("Name");
            attribute.Value = this.Name.ToString();
            element.Attributes.Append(attribute);
            if (this.XmlEle != null)
            {
                // ImportNode makes a deep copy owned by doc, because a node that belongs to
                // another document cannot be appended directly.
                XmlNode imported = doc.ImportNode(this.XmlEle, true);
                element.AppendChild(imported);
            }
            return element;
        }
    }
}
