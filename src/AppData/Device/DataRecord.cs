/*
 * Base record whose Clone returns a shallow MemberwiseClone, so any reference fields are shared
 * with the copy.
 */
using System;

namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 数据行集，在EntityDataItem中扮演EntityData的作用
    /// </summary>
    public class DataRecord : ICloneable
    {
        public DataRecord () { }
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
