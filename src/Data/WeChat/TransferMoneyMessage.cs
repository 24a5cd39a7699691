/*
 * Describes a money transfer message: a <msg> root with an <appmsg> element whose <wcpayinfo>
 * child holds transfer ids, times, fee text and a memo.
 */
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;
namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("msg")]
    public class TransferMoneyMessage : DataRecord
    {
        [XmlElement("appmsg")]
        public TransferMoneyAppmsg appmsg;
    }

    [Obfuscation]
    public class TransferMoneyAppmsg
    {
        /// <summary>
        /// appid and sdkver are attributes of &lt;appmsg&gt;; the other fields are child elements.
        /// </summary>
        [XmlAttribute]
        public string appid;

        [XmlAttribute]
        public string sdkver;

        public string title;

        public string des;

        public string action;

        public string type;

        public string content;

        public string url;

        public string thumburl;

        public string lowurl;

        public string extinfo;

        /// <summary>
        /// Reads &lt;wcpayinfo&gt; into TransferMoneyWcpayinfo, whose fields differ from those of
        /// RedPackMessage's Wcpayinfo under the same element name; its times stay strings.
        /// </summary>
        [XmlElement("wcpayinfo")]
        public TransferMoneyWcpayinfo wcpayinfo;
    }

    [Obfuscation]
    public class TransferMoneyWcpayinfo
    {
        public string paysubtype;

        public string feedesc;

        public string transcationid;

        public string transferid;

        public string invalidtime;

        public string begintransfertime;

        public string effectivedate;

        public string pay_memo;
    }
}
