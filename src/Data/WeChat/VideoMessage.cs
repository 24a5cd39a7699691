/*
 * Describes a video message: a <msg> root with a <videomsg> element carrying sizes, play length,
 * CDN addresses, keys and checksums.
 */
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;
namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("msg")]
    public class VideoMessage : DataRecord
    {
        [XmlElement("videomsg")]
        public VideoMsg videomsg;
    }

    [Obfuscation]
    public class VideoMsg
    {
        /// <summary>
        /// No field has an XML attribute, so each is read from a child element of &lt;videomsg&gt;
        /// named after the field, and lengths stay strings.
        /// </summary>
        public string length;

        public string playlength;

        public string offset;

        public string fromusername;

        public string status;

        public string cameratype;

        public string source;

        public string aeskey;

        public string cdnvideourl;

        public string cdnthumburl;

        public string cdnthumblength;

        public string cdnthumbwidth;

        public string cdnthumbheight;

        public string cdnthumbaeskey;

        public string encryver;

        public string fileparam;

        public string md5;

        public string newmd5;

        public string filekey;

        public string uploadcontinuecount;
    }
}
