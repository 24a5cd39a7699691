/*
 * Describes a system notice. Unlike the other messages, its root is <sysmsg>, which holds
 * <sysmsgtemplate> and then <content_template> with plain text, a template string and a list of
 * links, each link listing members.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.AppData;
using ZALRELIN.AppData.Device;
namespace ZALRELIN.Data.WeChat
{
    [Obfuscation]
    [XmlRoot("sysmsg")]
    public class NoticeMessage : DataRecord
    {
        [XmlElement("sysmsgtemplate")]
        public Sysmsgtemplate sysmsgtemplate;
    }

    [Obfuscation]
    public class Sysmsgtemplate
    {
        [XmlElement("content_template")]
        public Content_template content_template;
    }

    [Obfuscation]
    public class Content_template
    {
        [XmlAttribute]
        public string type;

        public string plain;

        public string template;

        /// <summary>
        /// &lt;link_list&gt; is the wrapper element, and each &lt;link&gt; inside it becomes one
        /// Link, in document order.
        /// </summary>
        [XmlArray("link_list")]
        [XmlArrayItem("link")]
        public List<Link> link;
    }

    [Obfuscation]
    public class Link
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public string type;

        /// <summary>
        /// The same wrapper pattern one level down: &lt;memberlist&gt; holds &lt;member&gt;
        /// elements, each read as username and nickname child elements.
        /// </summary>
        [XmlArray("memberlist")]
        [XmlArrayItem("member")]
        public List<member> memberlist;
    }

    [Obfuscation]
    public class member
    {
        public string username;

        public string nickname;
    }
}
