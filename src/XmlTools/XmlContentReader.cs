using System.Text;
using System.Xml;

namespace DALVERA.Common.XmlTools
{
    /// <summary>Implemented by objects that read their content from an XmlContentReader</summary>
    public interface IXmlContentReader
    {
        /// <summary>Called when a start element is read</summary>
        void OnXmlStartElementRead(XmlContentReader xmlReader, string elementName, XmlAttributes xmlAttributes);

        /// <summary>Called when an end element is read, and after the start of an empty element</summary>
        void OnXmlEndElementRead(XmlContentReader xmlReader, string elementName, string elementText);
    }

    /// <summary>Reads an xml file, handing each element to the content reader on top of a stack</summary>
    public class XmlContentReader
    {
        /// <summary>Constructor</summary>
        public XmlContentReader(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>Reads the whole file; the stack starts with the given content reader</summary>
        public void Read(IXmlContentReader contentReader)
        {
            _contentReaders.Clear();
            PushContentReader(contentReader);
            StringBuilder elementText = new StringBuilder();

            using XmlReader xmlReader = XmlReader.Create(_filePath);
            while(xmlReader.Read())
            {
                switch(xmlReader.NodeType)
                {
                    case XmlNodeType.Element :
                        string elementName = xmlReader.Name;
                        bool isEmptyElement = xmlReader.IsEmptyElement;
                        elementText.Clear();
                        _contentReaders.Peek().OnXmlStartElementRead(this, elementName, new XmlAttributes(xmlReader));
                        // An empty element has no end tag, so its end is reported right away,
                        // to the reader that its start may have pushed.
                        if(isEmptyElement)
                            _contentReaders.Peek().OnXmlEndElementRead(this, elementName, string.Empty);
                        break;

                    case XmlNodeType.Text :
                    case XmlNodeType.CDATA :
                        elementText.Append(xmlReader.Value);
                        break;

                    case XmlNodeType.EndElement :
                        _contentReaders.Peek().OnXmlEndElementRead(this, xmlReader.Name, elementText.ToString());
                        elementText.Clear();
                        break;
                }
            }
        }

        /// <summary>Makes the given content reader receive the elements that follow</summary>
        public void PushContentReader(IXmlContentReader contentReader)
        {
            _contentReaders.Push(contentReader);
        }

        /// <summary>Hands the elements that follow back to the previous content reader</summary>
        public void PopContentReader()
        {
            _contentReaders.Pop();
        }

        #region Private member data
        private readonly string                    _filePath;
        private readonly Stack<IXmlContentReader> _contentReaders = new Stack<IXmlContentReader>();
        #endregion
    }
}
