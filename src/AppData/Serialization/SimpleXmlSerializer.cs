using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZALRELIN.AppData.Serialization
{
    /// <summary>
    /// Turns an XML element into an object of the given type; the type's Xml* attributes decide the
    /// mapping.
    /// </summary>
    public class SimpleXmlSerializer
    {
        /// <summary>
        /// Returns null when the element's name does not match the type's root.
        /// </summary>
        public object Deserialize(XmlElement element, Type type)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            using (XmlNodeReader reader = new XmlNodeReader(element))
            {
                if (!serializer.CanDeserialize(reader))
                    return null;
                return serializer.Deserialize(reader);
            }
        }
    }
}
