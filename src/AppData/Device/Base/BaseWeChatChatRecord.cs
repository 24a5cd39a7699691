/*
 * Plain data for one chat thread: its id, time, type, deleted flag, its messages and optional
 * contact details. It is filled by the Android readers and wrapped by BaseWeChatMessageThreadItem.
 */
using System;
using System.Collections.Generic;


namespace ZALRELIN.AppData.Device.Base
{
    /// <summary>
    /// 表头记录
    /// </summary>
    public class BaseWeChatChatRecord : DataRecord
    {
        public string chatid;
        public DateTime modifytime;
        public int unreadcount;
        public string strres;
        public byte[] byres;
        public WeChatThreadType chattype;
        /// <summary>
        /// Filled by the readers' GetItems, oldest message first.
        /// </summary>
        public List<BaseWeChatMsgRecord> msglist;
        /// <summary>
        /// Optional contact whose alias and avatars the thread item shows as the chat's name and
        /// image.
        /// </summary>
        public BaseWeChatContactItem<BaseWeChatContactRecord> chatidInfo;
        public bool isdeleted;
        public BaseWeChatChatRecord()
        { }

    }
}
