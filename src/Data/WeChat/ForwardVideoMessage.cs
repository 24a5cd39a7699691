/*
 * Another copy of the FileInfoMessage layout, for forwarded video: <appmsg>, <appinfo>, sender,
 * scene and comment URL elements under a <msg> root.
 */
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;
namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("msg")]
    public class ForwardVideoMessage : DataRecord
    {
        [XmlElement("appmsg")]
        public FileInfoAppMsg appMsg;

        public string fromusername;

        public string scene;

        [XmlElement("appinfo")]
        public AppInfo appInfo;

        public string commenturl;
    }
}
