/*
 * Reads deleted messages from an Android client's SQLite database that keeps a full-text index.
 * FTS5MetaMessage gives each message's docid, chat (aux_index), talker, timestamp, status and
 * type. FTS5IndexMessage_content holds the text in column c0 and an isdelete flag. GetItems builds
 * one chat per aux_index and fills its messages through GetWeChatMsgItems. It then adds one extra
 * chat for deleted content rows that have no meta row. A single SqliteHelper opened in the
 * constructor serves every query until Dispose, and the update members of IWeChatMessage do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.IO;
using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Device.Base;
using System.Data.SQLite;
namespace ZALRELIN.AppData.Device.Base
{
    public class AndroidDeleteWeChatMessage : IWeChatMessage
    {
        /// <summary>
        /// Content table: the text sits in column c0, isdelete marks deleted rows, and id joins to
        /// docid in the meta table.
        /// </summary>
        const string msgDbContent = "FTS5IndexMessage_content";
        /// <summary>
        /// Meta table: one row per indexed message, keyed by docid and grouped into chats by
        /// aux_index.
        /// </summary>
        const string msgDb = "FTS5MetaMessage";
        private string deleteMsgPath;
        string account;
        SqliteHelper msghelper = null;
        public AndroidDeleteWeChatMessage(string currentAccount, string deleteMsgPath)
        {
            this.deleteMsgPath = deleteMsgPath;
            this.account = currentAccount;
            // The connection stays open for the object's whole lifetime, so Dispose must be called
            // to release the database file.
            msghelper = new SqliteHelper(this.deleteMsgPath,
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
            get { return File.Exists(deleteMsgPath); }
        }

        public void Commit()
        {
        }
        public int GetMaxLocalId(string chatid)
        {
            // The largest docid is taken over the whole meta table, so chatid has no effect on the
            // result.
            string sql = $"select MAX(docid) from {msgDb}";
            return msghelper.ExecuteIntScalar(sql);
        }
        public int GetWeChatMsgTotalCount()
        {
            string sql = $"select count(*) from {msgDb}";
            return msghelper.ExecuteIntScalar(sql);
        }

        public int GetWeChatChatCount()
        {
            // Leaves out weixin, newsapp and every name starting with gh_. The backslash escape
            // makes the underscore literal, because a bare _ in LIKE matches any single character.
            var sql = $@"select count(*) from SessionAbstract  where UsrName != 'weixin'and UsrName != 'newsapp'" +
                    $" and UsrName not like 'gh\\_%' escape '\\'";
            return msghelper.ExecuteIntScalar(sql);
        }
        public int GetWeChatChatMsgCount(string wechatid)
        {
            int count;
            // The check ignores case, so WeiXin also returns 0 without a query. A null wechatid
            // throws here, outside the try.
            if (!wechatid.Equals("weixin", StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    // Doubling single quotes keeps an id such as a'b inside the SQL string literal
                    // unchanged.
                    var sql = $"select count(*) from FTS5IndexMessage where aux_index='{wechatid.Replace("'", "''")}'";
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
            // {0} is the chat name with its quotes doubled, {1} the meta table and {2} the content
            // table. Only content rows with isdelete=1 are joined, and they come back oldest
            // first.
            string sql = @"select docid as tableid, docid as localid, talker, timestamp as createtime, c0 as msg, status, type from {1}, {2} where aux_index='{0}' and {1}.docid = {2}.id and {2}.isdelete=1" +
                                " order by createtime";
            var items = msghelper.ExecuteDataList<MsgInfo>(string.Format(sql, chatusrname?.Replace("'", "''"), msgDb, msgDbContent));
            var list = new List<BaseWeChatMsgRecord>();
            foreach (var msginfo in items)
            {
                try
                {
                    BaseWeChatMsgRecord msgrecord = new BaseWeChatMsgRecord();
                    // Timestamps are divided by 1000 before Fill, e.g. 1500000000000 becomes
                    // 1500000000, so they are handled as milliseconds and turned into seconds.
                    msginfo.createtime = msginfo.createtime / 1000;
                    msginfo.Fill(msgrecord, chatusrname, account, msginfo.talker);
                    list.Add(msgrecord);
                }
                catch (Exception ee)
                {
                    // A row that fails to convert is logged and skipped, and the rest are still
                    // returned.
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

        private List<BaseWeChatMsgRecord> GetWechatMsgItemsWithOutThread()
        {
            // Selects deleted, non-empty content rows whose id matches no docid in the meta table.
            // Their chat, sender and time are not known, so only the text is recovered.
            var sql = $"select c0 as msg from {msgDbContent} where " +
                $" not exists (select {msgDb}.[docid] from {msgDb} where {msgDb}.[docid]={msgDbContent}.[id])" +
                $" and {msgDbContent}.isdelete=1 and {msgDbContent}.c0 !=''";
            var items = msghelper.ExecuteDataList<MsgInfo>(sql);
            var list = new List<BaseWeChatMsgRecord>();
            foreach (var msginfo in items)
            {
                try
                {
                    BaseWeChatMsgRecord msgrecord = new BaseWeChatMsgRecord();
                    msgrecord.msg = msginfo.msg;
                    // Every orphaned row gets the same fixed sender placeholder.
                    msgrecord.sender = "unknow";
                    msgrecord.isdeleted = true;
                    msgrecord.msgType = WeChatAttachmentType.Normal;
                    list.Add(msgrecord);
                }
                catch (Exception ee)
                {
                    Loger.WriteLine(ee.Message, LogerLevel.Error);
                }
            }
            return list;
        }


        private bool IsExistChat(string chatusrname)
        {
            // The table name is Chat_ followed by the MD5 of the chat name taken as UTF-8 bytes.
            var tbname = string.Format("Chat_{0}", HashHelper.ComputeMD5(chatusrname, Encoding.UTF8, false));
            return msghelper.TableExists(tbname);
        }
        public IList<BaseWeChatChatRecord> GetItems()
        {
            List<BaseWeChatChatRecord> items = new List<BaseWeChatChatRecord>();
            // Builds one chat per distinct aux_index, timed by its latest message.
            var sql = $"select aux_index as username, max(timestamp) as lmodifytime from {msgDb} group by aux_index order by lmodifytime";
            var list = msghelper.ExecuteDataList<ChatInfo>(sql);
            foreach (var chatinfo in list)
            {
                // Matching weixin ignores case, but the gh_ prefix test is case-sensitive.
                if (chatinfo.username.Equals("weixin", StringComparison.InvariantCultureIgnoreCase) ||
                        chatinfo.username.StartsWith("gh_"))
                    continue;
                // A chat that fails to build is logged and dropped, and the rest still load.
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

            //add Unknow chat
            var unknownList = GetWechatMsgItemsWithOutThread();
            // The extra chat is added only when at least one orphaned deleted row exists. Its
            // chatid is the literal Unknow, and its modify time is left at the default.
            if (unknownList.Count > 0)
            {
                BaseWeChatChatRecord item = new BaseWeChatChatRecord();
                item.chatid = "Unknow";
                item.chattype = WeChatThreadType.Normal;
                items.Add(item);
                item.msglist = unknownList;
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
            // No attachments are read from this store, so the list is always empty.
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
