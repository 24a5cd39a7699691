/*
 * Describes a contact card message as one <msg> element whose data lies entirely in attributes,
 * with one string field per attribute and no child elements.
 */
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;
namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("msg")]
    public class ContactCardMessage : DataRecord
    {
        /// <summary>
        /// A bare [XmlAttribute] uses the field name as the attribute name, and XML names are
        /// case-sensitive, so brandIconUrl only reads an attribute spelled exactly that way. An
        /// attribute that is absent leaves its field null.
        /// </summary>
        [XmlAttribute]
        public string bigheadimgurl;

        [XmlAttribute]
        public string smallheadimgurl;

        [XmlAttribute]
        public string username;

        [XmlAttribute]
        public string nickname;

        [XmlAttribute]
        public string fullpy;

        [XmlAttribute]
        public string shortpy;

        [XmlAttribute]
        public string alias;

        [XmlAttribute]
        public string imagestatus;

        [XmlAttribute]
        public string scene;

        [XmlAttribute]
        public string province;

        [XmlAttribute]
        public string city;

        [XmlAttribute]
        public string sign;

        [XmlAttribute]
        public string sex;

        [XmlAttribute]
        public string certflag;

        [XmlAttribute]
        public string certinfo;

        [XmlAttribute]
        public string brandIconUrl;

        [XmlAttribute]
        public string brandHomeUrl;

        [XmlAttribute]
        public string brandSubscriptConfigUrl;

        [XmlAttribute]
        public string brandFlags;

        [XmlAttribute]
        public string regionCode;

        [XmlAttribute]
        public string antispamticket;
    }
}
