using System.Xml;

namespace DALVERA.Common.XmlTools
{
    /// <summary>Implemented by objects that write their content through an XmlContentWriter</summary>
    public interface IXmlContentWriter
    {
        /// <summary>Writes the object content as xml elements and attributes</summary>
        void WriteXmlContent(XmlContentWriter xmlWriter);
    }

    /// <summary>Writes an xml file whose content is supplied by an IXmlContentWriter</summary>
    public class XmlContentWriter
    {
        /// <summary>Constructor</summary>
        public XmlContentWriter(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>Writes the whole file, calling back the content writer for its elements</summary>
        public void Write(IXmlContentWriter contentWriter)
        {
            using(_xmlWriter = XmlWriter.Create(_filePath, new XmlWriterSettings { Indent = true }))
            {
                _xmlWriter.WriteStartDocument();
                contentWriter.WriteXmlContent(this);
                _xmlWriter.WriteEndDocument();
            }
            _xmlWriter = null;
        }

        /// <summary>Writes the start tag of an element</summary>
        public void WriteStartElement(string elementName)
        {
            _xmlWriter!.WriteStartElement(elementName);
        }

        /// <summary>Writes an attribute of the current element</summary>
        public void WriteAttribute(string attributeName, string attributeValue)
        {
            _xmlWriter!.WriteAttributeString(attributeName, attributeValue);
        }

        /// <summary>Closes the current element</summary>
        public void WriteEndElement()
        {
            _xmlWriter!.WriteEndElement();
        }

        #region Private member data
        private readonly string _filePath;
        private XmlWriter?      _xmlWriter; // Open only while Write runs
        #endregion
    }
}
