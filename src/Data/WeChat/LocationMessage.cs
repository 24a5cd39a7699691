/*
 * Describes a location message: a <msg> root whose <location> element holds coordinates, scale,
 * label, map type, place name and sender as attributes.
 */
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;
namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("msg")]
    public class LocationMessage : DataRecord
    {
        [XmlElement("location")]
        public Location location;
    }

    [Obfuscation]
    public class Location
    {
        /// <summary>
        /// x, y and scale are kept as strings, so they are not parsed as numbers.
        /// </summary>
        [XmlAttribute]
        public string x;

        [XmlAttribute]
        public string y;

        [XmlAttribute]
        public string scale;

        [XmlAttribute]
        public string label;

        [XmlAttribute]
        public string maptype;

        [XmlAttribute]
        public string poiname;

        [XmlAttribute]
        public string fromusername;
    }
}
