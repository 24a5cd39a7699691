/*
 * Recovers messages that a SQLite full-text-search database still holds with isdeleted = 1, and
 * groups them into chat records. The public counters and GetItems all call GetDeleteChatItems on
 * demand, and that method does its scan at most once per instance. The scan lists the tables whose
 * names end in "content" and collects the distinct usernameids that have deleted rows. For each id
 * it then queries every one of those tables, left-joining fts_username_id to get the chat name,
 * and converts the rows into message records and one chat record. The column names for time, text
 * and user id are read from a table schema once and cached in fields for all later queries.
 * Results stay in msgThreadlist and msgtotalcount.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using ZALRELIN.AppData.Common;

namespace ZALRELIN.AppData.Device.Base
{
    public class WeChatFtsMessage : IWeChatFtsMessage, IDisposable
    {
        /// <summary>
        /// Real name of the time column in the content tables, found by GetFtsMsgColumnNames. Once
        /// set, it is reused unchanged for every table queried afterwards.
        /// </summary>
        private string CreateTimeName;
        private string MsgName;
        private string UserNameidName;
        private string wechatbackupPath;
        private string dbPath;
        private SqliteHelper helper;
        /// <summary>
        /// Distinct usernameids that have at least one deleted row in any content table.
        /// AddUserNameIds fills it in table order and skips duplicates.
        /// </summary>
        private List<int> deletedusernameidlist;
        private int msgtotalcount;
        private List<BaseWeChatChatRecord> msgThreadlist;
        /// <summary>
        /// Set before the first scan, so GetDeleteChatItems queries the database at most once per
        /// instance, even when the scan finds nothing.
        /// </summary>
        private bool bLoad;
        /// <summary>
        /// Counter used to name chats whose id could not be resolved. In load order they become
        /// Unknown0, Unknown1 and so on.
        /// </summary>
        private int unknownid = 0;
        public WeChatFtsMessage(string dbpath)
        {
            dbPath = dbpath;
            // The backup root is the database's own folder, or that folder's parent when its name
            // has two characters. For example, root/ab/db gives root.
            wechatbackupPath = Path.GetDirectoryName(dbpath);
            if (Path.GetFileName(wechatbackupPath).Length == 2)
            {
                wechatbackupPath = Path.GetDirectoryName(wechatbackupPath);
            }
            bLoad = false;
            deletedusernameidlist = new List<int>();
            msgThreadlist = new List<BaseWeChatChatRecord>();
            helper = new SqliteHelper(dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions | SQLiteConnectionFlags.LogModuleException);
        }

        public void Dispose()
        {
            deletedusernameidlist.Clear();
            helper.Dispose();
        }

        public int GetWeChatMsgTotalCount()
        {
            // A zero count also means "not loaded yet". Because bLoad blocks a second scan, an
            // empty result stays zero without querying the database again.
            if (msgtotalcount == 0)
            {
                GetDeleteChatItems();
            }
            return msgtotalcount;
        }

        public int GetWeChatChatCount()
        {
            if (msgThreadlist.Count == 0)
            {
                GetDeleteChatItems();
            }
            return msgThreadlist.Count;
        }
        public IList<BaseWeChatChatRecord> GetItems()
        {
            if (msgThreadlist.Count == 0)
            {
                GetDeleteChatItems();
            }
            return msgThreadlist;
        }

        /// <summary>
        /// Scans every chat and returns the message count of the last chat whose id matches
        /// case-insensitively. Returns 0 when no chat matches or the matching chat's list is null.
        /// </summary>
        public int GetWeChatChatMsgCount(string wechatid)
        {
            if (msgtotalcount == 0)
            {
                GetDeleteChatItems();
            }
            int count = 0;
            foreach (BaseWeChatChatRecord chat in msgThreadlist)
            {
                if (chat.chatid.Equals(wechatid, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (chat.msglist != null)
                    {
                        count = chat.msglist.Count;
                    }
                }
            }
            return count;
        }

        private void GetDeleteChatItems()
        {
            if (bLoad)
            {
                return;
            }

            msgThreadlist.Clear();
            msgtotalcount = 0;
            bLoad = true;

            // The table list is read once and reused both for collecting ids and for fetching each
            // id's messages.
            List<string> messagetableslist = GetFtsMessageTables();
            foreach (string tablename in messagetableslist)
            {
                AddUserNameIds(GetDeletedUserNameIds(tablename));
            }

            if (deletedusernameidlist.Count > 0)
            {
                foreach (int id in deletedusernameidlist)
                {
                    long lmodifytime = 0;
                    // All content tables are passed in, so one user's deleted rows from every
                    // table merge into a single list, ordered per table.
                    List<FtsMsg> deletemsglist = GetDeletedMsgItems(id, messagetableslist.ToArray());
                    if (deletemsglist != null && deletemsglist.Count > 0)
                    {
                        List<BaseWeChatMsgRecord> msglist = ConvertToWeChatMsg(deletemsglist, out lmodifytime);
                        if (msglist != null && msglist.Count > 0)
                        {
                            msgtotalcount += msglist.Count;
                            // The chat takes its id and deleted flag from its first message. Its
                            // time is the latest message time that ConvertToWeChatMsg reports.
                            BaseWeChatChatRecord wechatchat = ConvertToWeChatChat(msglist[0].chatid, lmodifytime, msglist[0].isdeleted);
                            wechatchat.msglist = msglist;
                            msgThreadlist.Add(wechatchat);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The chat id is empty when the left join found no fts_username_id row for the usernameid.
        /// Such chats receive a generated Unknown name instead.
        /// </summary>
        private BaseWeChatChatRecord ConvertToWeChatChat(string chatid, long lmodifytime, bool isdeleted)
        {
            BaseWeChatChatRecord chatitem = new BaseWeChatChatRecord();
            if (string.IsNullOrEmpty(chatid))
            {
                chatitem.chatid = "Unknown" + unknownid.ToString();
                unknownid++;
            }
            else
            {
                chatitem.chatid = chatid;
            }
            chatitem.isdeleted = isdeleted;
            chatitem.modifytime = DateTimeUtils.DateTimeFrom1970(lmodifytime);
            return chatitem;
        }

        /// <summary>
        /// Converts each row through FtsMsg.Fill and reports the largest modifytime through the out
        /// parameter. For example, rows at 100, 300 and 200 give 300. An empty input gives 0 and an
        /// empty list.
        /// </summary>
        private List<BaseWeChatMsgRecord> ConvertToWeChatMsg(List<FtsMsg> deletemsglist, out long lmodifytime)
        {
            lmodifytime = 0L;
            List<BaseWeChatMsgRecord> msglist = new List<BaseWeChatMsgRecord>();
            if (deletemsglist != null && deletemsglist.Count > 0)
            {
                foreach (FtsMsg _item in deletemsglist)
                {
                    BaseWeChatMsgRecord msgitem = new BaseWeChatMsgRecord();
                    _item.Fill(msgitem, _item.chatid);
                    if (_item.modifytime > lmodifytime)
                    {
                        lmodifytime = _item.modifytime;
                    }
                    msglist.Add(msgitem);
                }
            }
            return msglist;
        }

        /// <summary>
        /// Returns an empty list, never null, when the table array is null or no rows match.
        /// </summary>
        private List<FtsMsg> GetDeletedMsgItems(int id, string[] messagetableslist)
        {
            List<FtsMsg> msglist = new List<FtsMsg>();
            if (messagetableslist != null)
            {
                List<FtsMsg> tablemsglist = GetFtsMsg(id, messagetableslist);
                if (tablemsglist != null && tablemsglist.Count > 0)
                {
                    msglist.AddRange(tablemsglist);
                }
            }

            return msglist;
        }

        private List<FtsMsg> GetFtsMsg(int id, string[] messagetableslist)
        {
            List<FtsMsg> msglist = new List<FtsMsg>();
            foreach (string tablename in messagetableslist)
            {
                List<FtsMsg> fts_msglist = GetFtsMsgByUsernameId(id, tablename);
                if (fts_msglist != null && fts_msglist.Count > 0)
                {
                    msglist.AddRange(fts_msglist);
                }
            }
            return msglist;
        }

        /// <summary>
        /// Column names are looked up only while any of the three is still unset. The lookup uses
        /// the table about to be queried, and a name that stays unset triggers another lookup on
        /// the next table.
        /// </summary>
        private List<FtsMsg> GetFtsMsgByUsernameId(int usernameid, string tablename)
        {
            if (string.IsNullOrEmpty(CreateTimeName) || string.IsNullOrEmpty(MsgName) || string.IsNullOrEmpty(UserNameidName))
            {
                GetFtsMsgColumnNames(tablename);
            }
            // Selects only rows with isdeleted = 1 for the given user id, oldest first. Distinct
            // removes rows that are identical in all four columns. The column and table names come
            // from the schema and sqlite_master, and the id is an int.
            string sql = string.Format(@"select distinct b.UsrName as chatid,  a.{0} as modifytime, a.{1} as msg, a.isdeleted as isdeleted 
                            from {2} as a left join fts_username_id as b on a.{3} = b.usernameid 
                            where  a.isdeleted = 1 and a.{3} = {4} order by modifytime ASC", CreateTimeName, MsgName, tablename, UserNameidName, usernameid);
            return helper.ExecuteDataList<FtsMsg>(sql);
        }

        /// <summary>
        /// Matches column names by case-insensitive substring. Each column fills at most one slot,
        /// tested in the order createtime, message, usernameid, and the first column to match a
        /// slot keeps it.
        /// </summary>
        private void GetFtsMsgColumnNames(string tablename)
        {
            List<ftsMsgContentColumn> columnlist = helper.ExecuteDataList<ftsMsgContentColumn>(string.Format("pragma table_info('{0}')", tablename));
            if (columnlist != null && columnlist.Count > 0)
            {
                foreach (ftsMsgContentColumn col in columnlist)
                {
                    if (string.IsNullOrEmpty(CreateTimeName) && col.name.ToLower().Contains("createtime"))
                    {
                        CreateTimeName = col.name;
                    }
                    else if (string.IsNullOrEmpty(MsgName) && col.name.ToLower().Contains("message"))
                    {
                        MsgName = col.name;
                    }
                    else if (string.IsNullOrEmpty(UserNameidName) && col.name.ToLower().Contains("usernameid"))
                    {
                        UserNameidName = col.name;
                    }
                }
            }
        }

        private void AddUserNameIds(List<int> idslist)
        {
            if (idslist != null && idslist.Count > 0)
            {
                foreach (int id in idslist)
                {
                    if (deletedusernameidlist.IndexOf(id) < 0)
                    {
                        deletedusernameidlist.Add(id);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the fixed column name c0usernameid here, unlike the message query, which uses the
        /// name discovered from the schema.
        /// </summary>
        private List<int> GetDeletedUserNameIds(string tablename)
        {
            string sql = string.Format(@"select distinct c0usernameid as usernameid from {0} where isdeleted = 1 ", tablename);
            return helper.ExecuteList<int>(sql);
        }

        private List<FtsSession> GetFtsSessions()
        {
            string sql = @"select usernameid, UsrName as chatid, isdeleted from fts_username_id";
            return helper.ExecuteDataList<FtsSession>(sql);
        }
        /// <summary>
        /// Any table whose name ends in "content" counts as a message table. If the query throws, a
        /// single default table name is used instead.
        /// </summary>
        private List<string> GetFtsMessageTables()
        {
            try
            {
                string sql = @"select name from sqlite_master where type = 'table' and name like '%content'";
                return helper.ExecuteList<string>(sql);
            }
            catch
            {
                return new List<string>() { "fts_message_table_7_content" };
            }
        }

        /// <summary>
        /// Checks only that the database file exists. It does not open the database.
        /// </summary>
        public bool Exists => File.Exists(dbPath);
    }

    internal class ftsMsgContentColumn
    {
        [Obfuscation]
        public string name;
        [Obfuscation]
        public string type;
        [Obfuscation]
        public bool notnull;
        [Obfuscation]
        public object dflt_value;
        [Obfuscation]
        public bool pk;
    }

    /// <summary>
    /// One row of the deleted-message query. The field names match the SQL column aliases.
    /// </summary>
    internal class FtsMsg
    {
        [Obfuscation]
        public string chatid;
        [Obfuscation]
        public long modifytime;
        [Obfuscation]
        public string msg;
        [Obfuscation]
        public bool isdeleted;
        /// <summary>
        /// For group chats, the text before the first colon becomes the sender and the rest becomes
        /// the message. For example, "abc:hi" gives sender abc and message hi. A colon at position
        /// 0, or no colon at all, leaves the whole text as the message.
        /// </summary>
        public void Fill(BaseWeChatMsgRecord record, string chatid)
        {
            record.chatid = chatid;
            record.msg = msg;
            record.modifytime = DateTimeUtils.DateTimeFrom1970(modifytime);
            // The chat id is the sender unless a group message names its own below.
            record.sender = record.chatid;
            if (!string.IsNullOrEmpty(chatid) && chatid.EndsWith("@chatroom"))
            {
                int nPos = msg.IndexOf(":");
                if (nPos > 0)
                {
                    record.sender = msg.Substring(0, nPos);
                    int length = msg.Length - (nPos + 1);
                    record.msg = msg.Substring(nPos + 1, length);
                }
            }
            record.msgType = WeChatAttachmentType.Normal;
            record.isdeleted = isdeleted;
        }
    }

    /// <summary>
    /// Row shape of fts_username_id, mapping a usernameid to the chat name and its deleted flag.
    /// </summary>
    internal class FtsSession
    {
        [Obfuscation]
        public int usernameid;
        [Obfuscation]
        public string chatid;
        [Obfuscation]
        public bool isdeleted;
        /// <summary>
        /// The caller supplies the time, since fts_username_id carries no time column.
        /// </summary>
        public void Fill(BaseWeChatChatRecord record, long lmodifytime)
        {
            record.chatid = chatid;
            record.modifytime = DateTimeUtils.DateTimeFrom1970(lmodifytime);
            record.isdeleted = isdeleted;
        }
    }
}
