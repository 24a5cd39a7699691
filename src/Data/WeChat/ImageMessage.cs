/*
 * Describes an image message. The attributes of the <img> element give the picture's sizes, CDN
 * addresses, keys and checksum, while the <appinfo> and <MMAsset> elements carry source app and
 * local asset details.
 */
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;
namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("msg")]
    public class ImageMessage : DataRecord
    {
        [XmlElement("img")]
        public ImgMsg img;

        [XmlElement("appinfo")]
        public ImageAppinfo appinfo;

        /// <summary>
        /// XML names are case-sensitive, so this maps only an element spelled MMAsset.
        /// </summary>
        [XmlElement("MMAsset")]
        public MMAsset MMAsset;
    }

    [Obfuscation]
    public class ImgMsg
    {
        /// <summary>
        /// Every ImgMsg field is an attribute of &lt;img&gt;; the lengths and the thumbnail width
        /// and height stay strings rather than numbers.
        /// </summary>
        [XmlAttribute]
        public string hdlength;

        [XmlAttribute]
        public string length;

        [XmlAttribute]
        public string cdnbigimgurl;

        [XmlAttribute]
        public string cdnmidimgurl;

        [XmlAttribute]
        public string aeskey;

        [XmlAttribute]
        public string cdnthumburl;

        [XmlAttribute]
        public string cdnthumblength;

        [XmlAttribute]
        public string cdnthumbwidth;

        [XmlAttribute]
        public string cdnthumbheight;

        [XmlAttribute]
        public string cdnthumbaeskey;

        [XmlAttribute]
        public string encryver;

        [XmlAttribute]
        public string md5;

        [XmlAttribute]
        public string filekey;

        [XmlAttribute]
        public string uploadcontinuecount;
    }

    [Obfuscation]
    public class ImageAppinfo
    {
        /// <summary>
        /// ImageAppinfo and MMAsset fields have no XML attributes and are read as child elements
        /// named after each field.
        /// </summary>
        public string appid;

        public string appname;

        public string version;

        public string isforceupdate;

        public string mediatagname;

        public string messageext;

        public string messageaction;
    }

    [Obfuscation]
    public class MMAsset
    {
        public string m_assetUrlForSystem;

        public string m_isNeedOriginImage;

        public string m_isFailedFromIcloud;

        public string m_isLoadingFromIcloud;
    }
}
