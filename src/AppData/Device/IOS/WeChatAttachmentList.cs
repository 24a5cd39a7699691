/*
 * Holds the attachments of one WeChatMsgItem. It creates each attachment from a file path, a
 * thumbnail path and a type, and finds attachments by thumbnail file name. Load creates a
 * LoadWeChatAttachmentListTask over this list, starts it and returns it. The save methods return
 * null. Dispose disposes every attachment without removing it from the list.
 */
using System;
using System.Diagnostics;
using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.IOS;
using ZALRELIN.AppData.IOS.WeChat;

namespace ZALRELIN.AppData.Device.IOS

{
    /// <summary>
    /// Represents a collection of WeChat attachment item.
    /// </summary>
    internal class WeChatAttachmentList : DataItemList<WeChatAttachment, IWeChatAttachment>, IWeChatAttachmentList
    {
        private WeChatMsgItem msgItem;
        private SyncState syncState;

        public WeChatAttachmentList(WeChatMsgItem msgItem)
        {
            // The message passed in becomes the parent of every attachment created by Add.
            this.msgItem = msgItem;
        }

        IWeChatAttachment IWeChatAttachmentList.Add(string filePath, string thumbpath, WeChatAttachmentType msgType)
        {
            return Add(filePath,thumbpath,msgType);
        }

        /// <summary>
        /// Creates an attachment in memory and adds it to the collection.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="thumbpath"></param>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public WeChatAttachment Add(string filePath, string thumbpath, WeChatAttachmentType msgType)
        {
            // No duplicate check is made, so repeated paths give separate attachments.
            WeChatAttachment attachment = new WeChatAttachment(msgItem, filePath, thumbpath, msgType);
            Add(attachment);
            return attachment;
        }

        /// <summary>
        /// Asynchronously load this attachment list.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // The task is already started when it is returned.
            LoadWeChatAttachmentListTask task = new LoadWeChatAttachmentListTask(this, true, callback, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return GetSaveTask(completed, itemCallback, userState);
        }

        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCallback,
                                       object userState)
        {
            return null;
        }

        /// <summary>
        /// Find by thumb name
        /// </summary>
        /// <param name="thumbname"></param>
        public IWeChatAttachment Find(object thumbname)
        {
            // Compares only the file-name part of each Thumbpath, ignoring case; for example, an
            // attachment with thumbnail path dir/Thumb1.jpg matches thumb1.JPG. The first match in
            // list order wins, or null.
            foreach (IWeChatAttachment attachment in this)
            {
                // thumbname is cast to string, so any other type throws InvalidCastException.
                if (string.Equals(UnixPath.GetFileName(attachment.Thumbpath), (string)thumbname, StringComparison.InvariantCultureIgnoreCase))
                {
                    return attachment;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the message item linked to this attachment list.
        /// </summary>
        public WeChatMsgItem MsgItem
        {
            // Returns the message given to the constructor.
            get { return msgItem; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        /// <summary>
        /// An exception stops the loop, so later attachments are not disposed; only its message is
        /// traced.
        /// </summary>
        public void Dispose()
        {
            try
            {
                foreach (IWeChatAttachment item in this)
                {
                    (item as WeChatAttachment).Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
    }

}
