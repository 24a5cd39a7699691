/*
 * Describes an animated sticker message: a <msg> root holding one <emoji> element whose details
 * are all carried as attributes.
 */
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;
namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("msg")]
    public class GifMessage : DataRecord
    {
        [XmlElement("emoji")]
        public EmojiMessage emoji;
    }

    public class EmojiMessage
    {
        /// <summary>
        /// All twelve EmojiMessage fields are attributes of &lt;emoji&gt; stored as strings, so
        /// len, width and height are not parsed as numbers.
        /// </summary>
        [XmlAttribute]
        public string fromusername;

        [XmlAttribute]
        public string tousername;

        [XmlAttribute]
        public string type;

        [XmlAttribute]
        public string idbuffer;

        [XmlAttribute]
        public string md5;

        [XmlAttribute]
        public string len;

        [XmlAttribute]
        public string productid;

        [XmlAttribute]
        public string androidmd5;

        [XmlAttribute]
        public string androidlen;

        [XmlAttribute]
        public string cdnurl;

        [XmlAttribute]
        public string width;

        [XmlAttribute]
        public string height;
    }
}
