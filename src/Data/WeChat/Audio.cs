/*
 * Describes a voice message's XML for XmlSerializer: a <msg> root with a <voicemsg> element whose
 * voicelength, voiceformat and forwardflag attributes are kept as raw strings.
 */
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;
namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("msg")]
    public class Audio : DataRecord
    {
        [XmlElement("voicemsg")]
        public VoiceMsg voicemsg;
    }

    [Obfuscation]
    public class VoiceMsg
    {
        [XmlAttribute]
        public string voicelength;

        [XmlAttribute]
        public string voiceformat;

        [XmlAttribute]
        public string forwardflag;
    }
}
