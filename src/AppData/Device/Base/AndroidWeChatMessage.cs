/*
 * Reads live messages from the message table of an Android client's SQLite database. GetItems
 * groups rows by talker into chats, skipping weixin and gh_ accounts, and fills each chat through
 * GetWeChatMsgItems. That method turns the isSend flag into a des direction value and converts
 * times to seconds. One SqliteHelper opened in the constructor is used by all queries until
 * Dispose. The update members and GetWeChatChatCount return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.IO;
using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Device.Base;
using System.Data.SQLite;
namespace ZALRELIN.AppData.Device.Base
{
    public class AndroidWeChatMessage : IWeChatMessage
    {

        private string msgPath;
        SqliteHelper msghelper = null;
        public AndroidWeChatMessage(string dbmsgpath)
        {
            this.msgPath = dbmsgpath;
            msghelper = new SqliteHelper(this.msgPath,
      SQLiteDateFormats.UnixEpoch, //default:ISO8601
      DateTimeKind.Utc,
      SQLiteJournalModeEnum.Wal,
      SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions | SQLiteConnectionFlags.LogModuleException);
        }
        public void Dispose()
        {
            msghelper.Dispose();
        }

        #region IWeChatMessage Members

        public bool Exists
        {
            get { return File.Exists(msgPath); }
        }

        public void Commit()
        {
        }
        public int GetMaxLocalId(string chatid)
        {
            // chatid is ignored, so the result is the largest msgId across all chats.
            string sql = "select MAX(msgId) from message";
            return msghelper.ExecuteIntScalar(sql);
        }
        public int GetWeChatMsgTotalCount()
        {
            string sql = "select count(*) from message";
            return msghelper.ExecuteIntScalar(sql);
        }

        public int GetWeChatChatCount()
        {
            return 0;
        }
        public int GetWeChatChatMsgCount(string wechatid)
        {
            int count;
            // weixin in any case gives 0 without a query. A null wechatid throws before the try.
            if (!wechatid.Equals("weixin", StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    var sql = string.Format("select count(*) from message where talker='{0}'", wechatid.Replace("'", "''"));
                    count = msghelper.ExecuteIntScalar(sql);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("GetWeChatChatMsgCount {0} failed:", e), LogerLevel.Error);
                    count = 0;
                }

            }
            else
                return 0;
            return count;
        }

        private List<BaseWeChatMsgRecord> GetWeChatMsgItems(string chatusrname)
        {
            // isSend is read into des, and talker is matched with its single quotes doubled.
            var sql = "select msgId as tableid, msgId as localid, createTime as createtime, content as msg, isSend as des,status, type from message where talker='{0}'  order by createtime";
            var items = msghelper.ExecuteDataList<MsgInfo>(string.Format(sql, chatusrname?.Replace("'", "''")));
            var list = new List<BaseWeChatMsgRecord>();
            foreach (var msginfo in items)
            {
                try
                {
                    // In chat rooms every message gets des 1, whatever isSend was. In one-to-one
                    // chats 0 and 1 are swapped, so isSend 1 becomes des 0 and isSend 0 becomes
                    // des 1. Any other value passes through unchanged.
                    if (chatusrname.EndsWith("@chatroom"))
                    {
                        msginfo.des = 1;
                    }
                    else
                    {
                        if (msginfo.des == 0)
                        {
                            msginfo.des = 1;
                        }
                        else if (msginfo.des == 1)
                        {
                            msginfo.des = 0;
                        }
                    }


                    // Milliseconds are turned into seconds, e.g. 1600000000000 becomes 1600000000.
                    msginfo.createtime = msginfo.createtime / 1000;
                    BaseWeChatMsgRecord msgrecord = new BaseWeChatMsgRecord();
                    msginfo.FillAndroid(msgrecord, chatusrname);
                    list.Add(msgrecord);
                }
                catch (Exception ee)
                {
                    // A row that fails to convert is logged and skipped, and the other rows are
                    // kept.
                    Loger.WriteLine(ee.Message, LogerLevel.Error);
                }
            }

            if (items != null)
            {
                items.Clear();
                items = null;
            }

            return list;
        }


        private bool IsExistChat(string chatusrname)
        {
            // No check is made; every chat is reported as existing.
            return true;
        }
        public IList<BaseWeChatChatRecord> GetItems()
        {
            List<BaseWeChatChatRecord> items = new List<BaseWeChatChatRecord>();
            // Only rows with type up to 10000 form chats. A chat's lmodifytime is its newest
            // createTime, and chats come back oldest first.
            var sql = "select talker as username, max(createTime) as lmodifytime from message where type <= 10000 group by talker order by lmodifytime";
            var list = msghelper.ExecuteDataList<ChatInfo>(sql);

            foreach (var chatinfo in list)
            {

                if (chatinfo.username.Equals("weixin", StringComparison.InvariantCultureIgnoreCase) ||
                        chatinfo.username.StartsWith("gh_"))
                    continue;
                // A chat that fails to build is logged and dropped.
                try
                {

                    BaseWeChatChatRecord item = new BaseWeChatChatRecord();
                    chatinfo.FillAndroid(item);
                    item.msglist = GetWeChatMsgItems(item.chatid);
                    items.Add(item);

                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("GetItems {0} failed: {1}", chatinfo.username, e), LogerLevel.Error);
                }
            }
            if (list != null)
            {
                list.Clear();
                list = null;
            }

            return items;
        }


        public IList<BaseWeChatAttachmentRecord> GetAttachments()
        {
            return new List<BaseWeChatAttachmentRecord>();
        }

        public int UpdateItem(BaseWeChatMessageThreadItem<BaseWeChatChatRecord> item)
        {
            return 0;
        }


        public int ClearAll()
        {
            return 0;
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }


        #endregion
    }
}
