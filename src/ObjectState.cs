using System.Globalization;
using DALVERA.Common.XmlTools;

namespace DALVERA.Common.Utilities
{
    /// <summary>State of an Ngenuity object which may be float, double, enumerated, boolean, etc</summary>

    public class ObjectState : IXmlContentWriter, IXmlContentReader
    {
        /// <summary>Constructor</summary>
        public ObjectState()
        {
            // Values are stored as strings and only parsed when read, so the typed getters can
            // throw on text that does not parse.
            _properties = new Dictionary<string, string>();
        }

        /// <summary>Writes object state to an XmlWriter</summary>
        public void WriteXmlContent(XmlContentWriter xmlWriter)
        {
            foreach(KeyValuePair<string, string> property in _properties)
            {
                xmlWriter.WriteStartElement("Property");
                xmlWriter.WriteAttribute("Name", property.Key);
                xmlWriter.WriteAttribute("Value", property.Value);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>Called when an xml start element is read by XmlContentReader</summary>
        public void OnXmlStartElementRead(XmlContentReader xmlReader, string elementName, XmlAttributes xmlAttributes)
        {
            switch(elementName)
            {
                case "Object" :
                    xmlReader.PushContentReader(this);
                    break;

                case "Property" :
                    string name = xmlAttributes.RetrieveValue("Name");
                    string value = xmlAttributes.RetrieveValue("Value");
                    // Add throws on a duplicate property name, unlike SetProperty, which
                    // overwrites.
                    _properties.Add(name, value);
                    break;
            }
        }

        /// <summary>Called when an xml end element is read by XmlContentReader</summary>
        public void OnXmlEndElementRead(XmlContentReader xmlReader, string elementName, string elementText)
        {
            switch(elementName)
            {
                case "Object" :
                    xmlReader.PopContentReader();
                    break;

                case "Property" :
                    break;
            }
        }

        /// <summary>Returns the boolean property with the given name. If no property exists with that name then the default is returned</summary>
        public bool GetProperty(string propertyName, bool defaultValue)
        {
            // A stored value other than "True" or "False" (in any letter case) makes Parse throw
            // instead of returning the default.
            return bool.Parse(GetProperty(propertyName, defaultValue.ToString()));
        }

        /// <summary>Returns the integer property with the given name. If no property exists with that name then the default is returned</summary>
        public int GetProperty(string propertyName, int defaultValue)
        {
            return int.Parse(GetProperty(propertyName, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
        }

        /// <summary>Returns the unsigned integer property with the given name. If no property exists with that name then the default is returned</summary>
        public uint GetProperty(string propertyName, uint defaultValue)
        {
            return uint.Parse(GetProperty(propertyName, defaultValue.ToString()));
        }

        /// <summary>Returns the double precision floating point property with the given name. If no property exists with that name then the default is returned</summary>
        public double GetProperty(string propertyName, double defaultValue)
        {
            // Stored and parsed in the invariant culture, so a value saved under one decimal
            // separator reads back the same under another.
            return double.Parse(GetProperty(propertyName, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
        }

        /// <summary>Returns the enumerated property with the given name. If no property exists with that name then the default is returned</summary>
        public EnumType GetProperty<EnumType>(string propertyName, EnumType defaultValue)
        {
            Type enumType = typeof(EnumType);
            // Both checks run before any lookup, so a wrong type parameter throws even when the
            // property exists.
            if(!enumType.IsEnum)                            throw new ArgumentException("Property must be an enumeration.");
            if(Enum.GetUnderlyingType(enumType) != typeof(int)) throw new ArgumentException("Underlying type of enumeration must be Int32.");
            // Parses by name as written by SetProperty; numeric text is also accepted by
            // Enum.Parse.
            return (EnumType)Enum.Parse(typeof(EnumType), GetProperty(propertyName, defaultValue!.ToString()!));
        }

        /// <summary>Returns the string property with the given name. If no property exists with that name then the default string is returned</summary>
        public string GetProperty(string propertyName, string? defaultProperty)
        {
            if(!_properties.TryGetValue(propertyName, out string? propertyValue))
                propertyValue = defaultProperty!;

            // With no stored value and a null default, this returns null despite the non-nullable
            // return type.
            return propertyValue!;
        }

        /// <summary>Sets the value of a property with the given name</summary>
        public void SetProperty(string propertyName, string propertyValue)
        {
            _properties[propertyName] = propertyValue;
        }

        /// <summary>Sets the value of a property with the given name. The property value may be of any non-class type such as bool, int, enum, etc</summary>
        public void SetProperty<T>(string propertyName, T propertyValue) where T : struct
        {
            // The struct constraint keeps reference types out; values round-trip only when
            // their invariant-culture text can be parsed back by the matching getter.
            SetProperty(propertyName, Convert.ToString(propertyValue, CultureInfo.InvariantCulture)!);
        }

        #region Private member data
        private readonly Dictionary<string, string> _properties; // Maps property names to their values in string form
        #endregion
    }
}
