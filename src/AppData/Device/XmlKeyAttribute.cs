/*
 * Attribute for properties and fields carrying a Key flag. The parameterless form sets the flag to
 * true, the other constructor takes it as an argument, and Key stays writable afterwards.
 */
using System;

namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 反序列化时表示属性或字段为关键字的特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class XmlKeyAttribute : Attribute
    {
        private bool isKey;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public XmlKeyAttribute()
        {
            this.isKey = true;
        }

        /// <param name="key">是否为关键字</param>
        public XmlKeyAttribute(bool key)
        {
            this.isKey = key;
        }

        /// <summary>
        /// 是否为关键字
        /// </summary>
        public bool Key { get { return isKey; } set { isKey = value; } }
    }
}
