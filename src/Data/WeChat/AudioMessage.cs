/*
 * Describes a <msg> root that carries <voipinvitemsg>, <voipextinfo> and <voiplocalinfo> elements,
 * each mapped to its own class.
 */
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;
namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("msg")]
    public class AudioMessage : DataRecord
    {
        [XmlElement("voipinvitemsg")]
        public Voipinvitemsg voipinvitemsg;


        [XmlElement("voipextinfo")]
        public Voipextinfo voipextinfo;

        [XmlElement("voiplocalinfo")]
        public Voiplocalinfo voiplocalinfo;
    }

    /// <summary>
    /// These fields have no XML attributes, so XmlSerializer reads each from a child element of the
    /// same name, e.g. &lt;roomid&gt; or &lt;duration&gt;, and keeps it as a string.
    /// </summary>
    [Obfuscation]
    public class Voipinvitemsg
    {
        public string roomid;

        public string key;

        public string status;

        public string invitetype;
    }

    [Obfuscation]
    public class Voipextinfo
    {
        public string recvtime;
    }

    [Obfuscation]
    public class Voiplocalinfo
    {
        public string wordingtype;

        public string duration;
    }
}
