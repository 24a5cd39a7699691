/*
 * Wraps a WeChat attachment record, the Record held by the DataItem base, as an IWeChatAttachment,
 * and keeps a list of such attachments for one message item. Most properties read or write Record
 * fields directly. Size is taken from the local file on disk, and the timestamps and the file
 * check come from the owning message item. The list builds attachments through Add, finds them by
 * thumbnail file name and disposes them together.
 */
using System;
using System.IO;

namespace ZALRELIN.AppData.Device.IOS
{
    /// <summary>
    /// 微信附件，包含附件信息。
    /// 
    /// </summary>
    internal class AndroidWeChatAttachment : DataItem<Base.BaseWeChatAttachmentRecord>, IWeChatAttachment
    {
        /// <summary>
        /// This is the owning message. It supplies the chat id and local id that fill the record,
        /// the attachment type used by IsFile and the message time used for both timestamps.
        /// </summary>
        private AndroidWeChatMsgItem msgItem;

        private string AccDir;
        
        public AndroidWeChatAttachment(AndroidWeChatMsgItem msgItem)
        {
            this.msgItem = msgItem;
        }

        /// <summary>
        /// Builds the record from the message's chat id and local id plus the given attachment type
        /// and file and thumbnail paths.
        /// </summary>
        public AndroidWeChatAttachment(AndroidWeChatMsgItem msgItem, string filePath, string thumbpath, WeChatAttachmentType msgType)
            : this(msgItem)
        {
            this.Record.From(this.AccDir, msgItem.ChatId, msgItem.LocalId, msgType, filePath, thumbpath);
        }

        /// <summary>
        /// Wraps an existing record instead of building one. The base constructor receives it, and
        /// only the message item is set here.
        /// </summary>
        public AndroidWeChatAttachment(AndroidWeChatMsgItem msgItem, Base.BaseWeChatAttachmentRecord newRecord)
            : base(newRecord)
        {
            this.msgItem = msgItem;
        }

        /// <summary>
        /// Only the two local paths are copied: Path into localpath and Thumbpath into localthumb.
        /// A null source, or one that is not an IWeChatAttachment, leaves the record untouched.
        /// </summary>
        public void Assign(object src)
        {
            IWeChatAttachment another = src as IWeChatAttachment;

            if (another != null)
            {
                Record.localpath = another.Path;
                Record.localthumb = another.Thumbpath;
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }
        
        public AndroidWeChatMsgItem MsgItem
        {
            get { return this.msgItem; }
        }

        //表示附件的距离设备的本地路径
        public string Thumbpath
        {
            get { return Record.localthumb; }
            set { Record.localthumb = value; }
        }

        /// <summary>
        /// Returns the length of the file at LocalPath. It returns 0 when the path is empty, when
        /// the file is missing, or when FileInfo throws, for example on a malformed path.
        /// </summary>
        public long LocalFileSize
        {
            get
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.LocalPath))
                    {
                        FileInfo info = new FileInfo(this.LocalPath);

                        if (info.Exists)
                            return info.Length;
                    }

                    return 0L;
                }
                catch (Exception)
                {
                    return 0L;
                }
            }
        }

        /// <summary>
        /// Path uses the same field, so setting either one changes both.
        /// </summary>
        public string LocalPath
        {
            get { return Record.localpath; }
            set { Record.localpath = value; }
        }

        //设备图片的缩略图文件的路径
        public string PreviewPath
        {
            // This is the device-side thumbnail path. By contrast, localthumb backs both Thumbpath
            // and LocalPreviewPath.
            get { return Record.devthumbpath; }
        }

        // 资源在应用程序本地的路径
        public string LocalPreviewPath
        {
            get { return Record.localthumb; }
        }

        /// <summary>
        /// The getter always returns an empty string and the setter throws NotSupportedException.
        /// Title behaves the same way.
        /// </summary>
        public string UID
        {
            get { return string.Empty; }
            set { throw new NotSupportedException(); }
        }

        public string Guid
        {
            get { return string.Empty; }
        }

        // 资源的MIME类型
        public string MimeType
        {
            get { return Record.mimeType; }
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }


        /// <summary>
        /// This explicit interface member returns the same record id, boxed as object.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }


        // 文件扩展名。
        public string Extension
        {
            get { return Record.extension; }
            set { Record.extension = value; }
        }

        // 文件名。
        public string FileName
        {
            get { return Record.fileName; }
            set { Record.fileName = value; }
        }

        public string Path
        {
            get { return Record.localpath; }
            set { Record.localpath = value; }
        }

        public StoreMedium StoreMedium
        {
            get { return StoreMedium.Memory; }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }

        public string Title
        {
            get { return string.Empty; }
            set { throw new NotSupportedException(); }
        }

        public MediaType MediaType
        {
            get { return Record.mediaType; }
        }

        /// <summary>
        /// Returns true only for WeChatAttachmentType.File.
        /// </summary>
        public bool IsFile
        {
            get { return (this.msgItem.AttachmentType == WeChatAttachmentType.File); }
        }

        /// <summary>
        /// The size comes from the local file rather than from the record, so it stays 0 until a
        /// local file exists.
        /// </summary>
        public long Size
        {
            get { return this.LocalFileSize; }
        }

        /// <summary>
        /// AddedTime and ModifiedTime both report the message time, because the attachment keeps no
        /// timestamps of its own.
        /// </summary>
        public DateTime AddedTime
        {
            get { return this.msgItem.MsgTime; }
        }

        public DateTime ModifiedTime
        {
            get { return this.msgItem.MsgTime; }
        }

        public bool IsDeleted
        {
            get { return Record.isdeleted; }
        }

        #region IDisposable 成员

        /// <summary>
        /// Clears the record's string fields and then drops the record. Afterwards any property
        /// that reads Record throws NullReferenceException. A second call does nothing because of
        /// the null check, and errors are swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (this.Record != null)
                {
                    Record.devfilepath = null;
                    Record.devthumbpath = null;
                    Record.extension = null;
                    Record.fileName = null;
                    Record.localpath = null;
                    Record.localthumb = null;
                    Record.mimeType = null;
                    Record = null;
                }
            }
            catch { }
        }

        #endregion
    }

    /// <summary>
    /// 微信附件列表
    /// 
    /// </summary>
    internal class AndroidWeChatAttachmentList : DataItemList<AndroidWeChatAttachment, IWeChatAttachment>, IWeChatAttachmentList
    {
        private AndroidWeChatMsgItem msgItem;
        
        /// <summary>
        /// This is set only through the internal SyncState setter.
        /// </summary>
        private SyncState syncState;

        public AndroidWeChatAttachmentList(AndroidWeChatMsgItem msgItem)
        {
            this.msgItem = msgItem;
        }

        #region IWeChatAttachmentList 成员
        /// <summary>
        /// 添加附件。
        /// </summary>
        /// <param name="msgType">短信类型。</param>
        /// <param name="filePath">附件文件路径。</param>
        /// <returns>返回附件。</returns>
        IWeChatAttachment IWeChatAttachmentList.Add(string filePath, string thumbpath, WeChatAttachmentType msgType)
        {
            // The explicit interface version forwards to the typed Add, so both return the same
            // new object.
            return this.Add(filePath, thumbpath, msgType);
        }

        /// <summary>
        /// Builds the attachment of the given type for the list's message item and appends it.
        /// </summary>
        public AndroidWeChatAttachment Add(string filePath, string thumbpath, WeChatAttachmentType msgType)
        {
            AndroidWeChatAttachment attachment = new AndroidWeChatAttachment(msgItem, filePath, thumbpath, msgType);

            Add(attachment);

            return attachment;
        }


        #endregion


        #region IDataItemList 成员

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            // Forwards with no per-item callback.
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return GetSaveTask(completed, itemCallback, userState);
        }

        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCallback, object userState)
        {
            return null;
        }

        #endregion

        #region IWeChatAttachmentList 成员

        /// <summary>
        /// Compares only the file-name part of each thumbnail path, taken after the last '/', '\'
        /// or ':', ignoring case. For example, "a/b/th_1.jpg" matches "TH_1.JPG". The first match
        /// wins, and a non-string argument throws InvalidCastException at the cast.
        /// </summary>
        public IWeChatAttachment Find(object thumbname)
        {
            foreach (IWeChatAttachment attachment in this)
            {
                // A null thumbnail path gives a null file name, which matches nothing.
                if (string.Equals(Common.UnixPath.GetFileName(attachment.Thumbpath), (string)thumbname, StringComparison.InvariantCultureIgnoreCase))
                {
                    return attachment;
                }
            }

            return null;
        }

        #endregion

        #region properties

        public AndroidWeChatMsgItem MsgItem
        {
            get { return this.msgItem; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Items are disposed in order. The first exception stops the loop and is only traced, so
        /// later items stay undisposed. The items are not removed from the list.
        /// </summary>
        public void Dispose()
        {
            try
            {
                foreach (AndroidWeChatAttachment item in this)
                {
                    item.Dispose();
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
        }

        #endregion
    }
}
