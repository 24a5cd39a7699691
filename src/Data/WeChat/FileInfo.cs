/*
 * Describes a file-sharing <msg>: an <appmsg> element with the file details and an <appattach>
 * block inside it, plus sender, scene, comment URL and <appinfo> elements beside it.
 * FileInfoAppMsg and AppInfo are reused by the forwarded news and video messages.
 */
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;

namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("msg")]
    public class FileInfoMessage : DataRecord
    {
        [XmlElement("appmsg")]
        public FileInfoAppMsg appMsg;

        /// <summary>
        /// Without XML attributes, fromusername, scene and commenturl are read as child elements of
        /// &lt;msg&gt; named after each field.
        /// </summary>
        public string fromusername;

        public string scene;

        [XmlElement("appinfo")]
        public AppInfo appInfo;

        public string commenturl;
    }

    [Obfuscation]
    public class FileInfoAppMsg
    {
        /// <summary>
        /// appid and sdkver are attributes of &lt;appmsg&gt;; every other field here is a child
        /// element whose text is kept as a string.
        /// </summary>
        [XmlAttribute]
        public string appid;

        [XmlAttribute]
        public string sdkver;

        public string title;

        public string des;

        public string action;

        public string type;

        public string showtype;

        public string content;

        public string url;

        public string dataurl;

        public string lowurl;

        public string lowdataurl;

        public string recorditem;

        public string thumburl;

        public string extinfo;

        public string sourceusername;

        public string sourcedisplayname;

        public string commenturl;

        /// <summary>
        /// The &lt;appattach&gt; element maps to Appattach, whose size, ids, extension and URL are
        /// all child elements kept as strings.
        /// </summary>
        [XmlElement("appattach")]
        public Appattach appattach;

        public string md5;
    }

    [Obfuscation]
    public class Appattach
    {
        public string totallen;

        public string attachid;

        public string emoticonmd5;

        public string fileext;

        public string cdnattachurl;

        public string encryver;
    }

    [Obfuscation]
    public class AppInfo
    {
        public string version;

        public string appname;
    }
}
