/*
 * Describes a red packet message: a <msg> root with an <appmsg> element whose <wcpayinfo> child
 * carries the payment template, titles, descriptions and links, plus the sender's name.
 */
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;
namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("msg")]
    public class RedPackMessage : DataRecord
    {
        [XmlElement("appmsg")]
        public RedPackageAppMsg appmsg;

        /// <summary>
        /// The explicit element name equals the field name, so this reads &lt;fromusername&gt; just
        /// as an undecorated field would.
        /// </summary>
        [XmlElement("fromusername")]
        public string fromusername;
    }

    [Obfuscation]
    public class RedPackageAppMsg
    {
        /// <summary>
        /// appid and sdkver are attributes of &lt;appmsg&gt;; the other fields, including all of
        /// Wcpayinfo, are child elements kept as strings.
        /// </summary>
        [XmlAttribute]
        public string appid;

        [XmlAttribute]
        public string sdkver;

        public string des;

        public string url;

        public string type;

        public string title;

        public string thumburl;

        [XmlElement("wcpayinfo")]
        public Wcpayinfo wcpayinfo;
    }

    [Obfuscation]
    public class Wcpayinfo
    {
        public string templateid;

        public string url;

        public string iconurl;

        public string receivertitle;

        public string sendertitle;

        public string scenetext;

        public string senderdes;

        public string receiverdes;

        public string nativeurl;

        public string sceneid;

        public string innertype;

        public string paymsgid;

        public string locallogoicon;

        public string invalidtime;
    }
}
