/*
 * Thread view over a BaseWeChatChatRecord. Most properties pass straight through to the record.
 * ChatName and ChatImage go through the optional chatidInfo contact and fall back to an empty
 * string or null when there is no contact.
 */
using System;
using ZALRELIN.AppData.Common;

namespace ZALRELIN.AppData.Device.Base
{
    /// <summary>
    /// 好友消息线程
    /// </summary>
    public class BaseWeChatMessageThreadItem<T> : DataItem<T>, IWeChatThread, IDataItem
        where T : BaseWeChatChatRecord, new()
    {
        /// <summary>
        /// Exposed only through WeChatMsgItems; no member here assigns it.
        /// </summary>
        IWeChatMsgItemList items;
        public BaseWeChatMessageThreadItem()
            : base()
        { }
        public BaseWeChatMessageThreadItem(T record)
            : base(record)
        { }

        public IWeChatMsgItemList WeChatMsgItems
        {
            get
            {
                return items;
            }
        }

        #region property

        public string ChatId
        {
            get { return Record.chatid; }
            set { Record.chatid = value; }
        }
        public DateTime Time
        {
            get { return Record.modifytime; }
            set { Record.modifytime = value; }
        }

        public string StrRes
        {
            get { return Record.strres; }
            set { Record.strres = value; }
        }


        public byte[] ByteRes
        {
            get { return Record.byres; }
            set { Record.byres = value; }
        }

        public String ChatName
        {
            get
            {
                // The chat name is the linked contact's alias, or an empty string when no contact
                // is linked.
                if (Record.chatidInfo != null)
                {
                    return Record.chatidInfo.Alias;
                }
                return string.Empty;
            }
            set
            {
                // Setting a name creates an empty contact item the first time, so the alias has
                // somewhere to be stored.
                if (Record.chatidInfo == null)
                {
                    Record.chatidInfo = new BaseWeChatContactItem<BaseWeChatContactRecord>();
                }
                Record.chatidInfo.Alias = value;
            }
        }
        public String[] ChatImage
        {
            get
            {
                if (Record.chatidInfo != null)
                {
                    // Avatar strings come from the linked contact. There is no fallback, so null
                    // is returned when no contact is linked.
                    return Record.chatidInfo.ContactHeadImage;
                }
                return null;
            }
        }

        public WeChatThreadType ThreadType
        {
            // Read-only; the thread type is set on the record by the readers.
            get { return Record.chattype; }
        }

        public bool IsDeleted
        {
            get { return Record.isdeleted; }
            set { Record.isdeleted = value; }
        }
        #endregion
    }
}
