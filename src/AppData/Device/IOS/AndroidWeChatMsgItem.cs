/*
 * Wraps one WeChat message record within a thread. Its properties read and write the
 * BaseWeChatMsgRecord held by the DataItem base, and the item owns a list of attachments. Every
 * constructor creates that attachment list; the column constructor gets it by chaining to the
 * thread-only constructor. Assign copies a subset of the columns from another message. Rawdata
 * keeps a separate DataRecord alongside the typed record. Dispose tears down the attachments first
 * and then clears the record's reference fields.
 */
using System;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.IOS.WeChat;

namespace ZALRELIN.AppData.Device.IOS
{
    /// <summary>
    /// Represents a WeChat message item.
    /// </summary>
    internal class AndroidWeChatMsgItem : DataItem<BaseWeChatMsgRecord>, IWeChatMsgItem
    {
        private AndroidWeChatThread thread;
        private AndroidWeChatAttachmentList attachments;
        /// <summary>
        /// Set by AndroidWeChatMsgItemList.Add from that list's counter; it breaks ties between
        /// messages with the same MsgTime.
        /// </summary>
        internal int autoid;
        DataRecord rawData;

        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidWeChatMsgItem"/> class.
        /// </summary>
        /// <param name="thread"></param>
        internal AndroidWeChatMsgItem(AndroidWeChatThread thread)
        {
            attachments = new AndroidWeChatAttachmentList(this);
            this.thread = thread;
        }

        internal AndroidWeChatMsgItem(AndroidWeChatThread thread, BaseWeChatMsgRecord record )
            : base(record)
        {
            this.thread = thread;            
            attachments = new AndroidWeChatAttachmentList(this);
        }

        /// <summary>
        /// Fills the record from the arguments.
        /// </summary>
        internal AndroidWeChatMsgItem(AndroidWeChatThread thread, string chatid, int tableid, int localid, long serverid, DateTime modifytime, string msg, int status, int type, int des, string sender)
            : this(thread)
        {
            // Field values are written through the Record-backed setters after the chained
            // constructor has created the attachment list.
            ChatId = chatid;
            TableId = tableid;
            // LocalId is whatever the caller passes; AndroidWeChatMsgItemList.Add passes the
            // thread's next IncLocalId value, not its own localid argument.
            LocalId = localid;
            ServerId = serverid;
            MsgTime = modifytime;
            Msg = msg;
            Status = status;
            Type = type;
            Des = des;
            Sender = sender;
        }

        /// <summary>
        /// Copies ChatId, TableId, LocalId, ServerId, MsgTime, Status, Des and Sender only. Msg,
        /// Type, SenderName, SenderHeadImage, attachments, autoid and Rawdata are left unchanged. A
        /// source that is not an IWeChatMsgItem, including null, is ignored.
        /// </summary>
        public void Assign(object source)
        {
            IWeChatMsgItem msgitem = source as IWeChatMsgItem;
            if (msgitem != null)
            {
                ChatId = msgitem.ChatId;
                TableId = msgitem.TableId;
                LocalId = msgitem.LocalId;
                ServerId = msgitem.ServerId;
                MsgTime = msgitem.MsgTime;
                Status = msgitem.Status;
                Des = msgitem.Des;
                Sender = msgitem.Sender;
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return GetSaveTask(completed, userState);
        }

        /// <summary>
        /// Returns null, so Save also returns null.
        /// </summary>
        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        public AndroidWeChatThread Thread
        {
            get { return thread; }
        }

        public string ChatId
        {
            get { return Record.chatid; }
			set { Record.chatid = value; }
        }

        public int TableId
        {
            get { return Record.tableid; }
			set { Record.tableid = value; }
        }

        public int LocalId
        {
            get { return Record.localid; }
			set { Record.localid = value; }
        }

        public long ServerId
        {
            get { return Record.serverid; }
			set { Record.serverid = value; }
        }

        /// <summary>
        /// Backed by Record.modifytime.
        /// </summary>
        public DateTime MsgTime
        {
            get { return Record.modifytime; }
			set { Record.modifytime = value; }
        }

        public string Msg
        {
            get { return Record.msg; }
			set { Record.msg = value; }
        }

        public int Status
        {
            get { return Record.status; }
			set { Record.status = value; }
        }

        public int Type
        {
            get { return Record.type; }
			set { Record.type = value; }
        }

        public int Des
        {
            get { return Record.des; }
			set { Record.des = value; }
        }

        public bool IsDeleted
        {
            get { return Record.isdeleted; }
        }

        /// <summary>
        /// Read-only and separate from Type: this reads Record.msgType, while Type reads the int
        /// Record.type.
        /// </summary>
        public WeChatAttachmentType AttachmentType
        {
            get { return Record.msgType; }
        }

        public string Sender
        {
            get { return Record.sender; }
            set { Record.sender = value; }
        }

        public string SenderName
        {
            get { return Record.sendername; }
			set { Record.sendername = value; }
        }

        public string[] SenderHeadImage
        {
            get { return Record.sendheadimages; }
			set { Record.sendheadimages = value; }
        }

        /// <summary>
        /// The interface view and the typed property return the same list, which Dispose sets to
        /// null.
        /// </summary>
        IWeChatAttachmentList IWeChatMsgItem.WeChatAttachments
        {
            get { return attachments; }
        }

        public AndroidWeChatAttachmentList WeChatAttachments
        {
            get { return attachments; }
        }

        /// <summary>
        /// Attachments are disposed, then cleared, then dropped, and only after that is the record
        /// emptied. Value fields such as serverid and modifytime are not reset, rawData is kept,
        /// and any exception is swallowed without logging. A second call finds both references null
        /// and does nothing.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (attachments != null)
                {
                    attachments.Dispose();
                    attachments.Clear();
                    attachments = null;
                }

                if (Record != null)
                {
                    Record.msg = null;
                    Record.sender = null;
                    Record.sendername = null;
                    Record.sendheadimages = null;
                    Record.attachmentRecord = null;
                    Record.chatid = null;
                    Record = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stored on the item, not on the record, so Assign does not copy it and Dispose does not
        /// release it.
        /// </summary>
        public DataRecord Rawdata
        {
            get { return rawData; }
            set { rawData = value; }
        }
    }
}
