using System.Xml;

namespace DALVERA.Common.XmlTools
{
    /// <summary>The attributes of an xml element read by XmlContentReader</summary>
    public class XmlAttributes
    {
        /// <summary>Constructor - copies the attributes of the element the reader is on</summary>
        internal XmlAttributes(XmlReader xmlReader)
        {
            while(xmlReader.MoveToNextAttribute())
            {
                _values[xmlReader.Name] = xmlReader.Value;
            }
            xmlReader.MoveToElement();
        }

        /// <summary>Returns the value of the attribute with the given name</summary>
        public string RetrieveValue(string attributeName)
        {
            return _values[attributeName];
        }

        #region Private member data
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>(); // Maps attribute names to their values
        #endregion
    }
}
