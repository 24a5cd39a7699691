using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SQLite;
using System.Collections;
using ZALRELIN.AppData.IOS;

namespace ZALRELIN.AppData.Device.Base
{
    public class WeChatDeletedDB : IWeChatDeletedDB
    {
        private string dbPath;
        private string wechatbackupPath;
        /// <summary>
        /// These three column names start empty and are filled by Getfts_message_tableColumnNames;
        /// every SQL statement below places them directly into its text.
        /// </summary>
        private string CreateTimeName = "";
        private string MsgName = "";
        private string UserNameidName = "";
        private SqliteHelper helper;
        /// <summary>
        /// Holds distinct user ids in the order they were first seen; each one can become at most
        /// one chat thread.
        /// </summary>
        private List<int> deletedusernameidlist;
        private int msgtotalcount;
        private List<BaseWeChatChatRecord> msgThreadlist;
        /// <summary>
        /// Set to true at the start of the first load, so the cached results are never rebuilt,
        /// even when they are empty.
        /// </summary>
        private bool bLoad = false;
        /// <summary>
        /// Counter for naming chats that have no chat id: the first gets Unknown0, the next
        /// Unknown1, and so on for the life of the object.
        /// </summary>
        private int unknownid = 0;
        public WeChatDeletedDB(string dbpath)
        {
            this.dbPath = dbpath;
            this.wechatbackupPath = Path.GetDirectoryName(dbpath);
            // Moves up one more level when the database's folder name is two characters long, e.g.
            // backup/ab/x.db gives backup rather than backup/ab.
            if (Path.GetFileName(this.wechatbackupPath).Length == 2)
            {
                this.wechatbackupPath = Path.GetDirectoryName(this.wechatbackupPath);
            }
            this.bLoad = false;
            this.deletedusernameidlist = new List<int>();
            this.msgThreadlist = new List<BaseWeChatChatRecord>();
            this.helper = new SqliteHelper(this.dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions | SQLiteConnectionFlags.LogModuleException);
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Empties the id list and then disposes the helper; the cached chat threads are left
            // as they are.
            this.deletedusernameidlist.Clear();
            this.helper.Dispose();
        }

        #endregion

        #region IWeixinDeletedDB Members
        /*获取所有被删除信息总数，用于统计*/
        public int GetWeChatMsgTotalCount()
        {
            //获取微信中被删除信息的总数
            if (this.msgtotalcount == 0)
            {
                // The load is tried only while the total is zero; once bLoad is set the call
                // returns at once, so a database with no deleted messages keeps returning 0
                // without querying again.
                this.GetDeleteChatItems();
            }
            return this.msgtotalcount;
        }
        /*获取消息对象的总数*/
        public int GetWeChatChatCount()
        {
            if (this.msgThreadlist.Count == 0)
            {
                this.GetDeleteChatItems();
            }
            return this.msgThreadlist.Count;
        }
        /*获取所具体消息列表*/
        public IList<BaseWeChatChatRecord> GetItems()
        {
            if (this.msgThreadlist.Count == 0)
            {
                this.GetDeleteChatItems();
            }
            // Returns the cached list itself, so a caller's changes to it are seen by later calls
            // on this object.
            return this.msgThreadlist;
        }
        /*根据微信ID获取这个对象的所有消息数*/
        public int GetWeChatChatMsgCount(string wechatid)
        {
            if (this.msgtotalcount == 0)
            {
                this.GetDeleteChatItems();
            }
            int msgcount = 0;
            foreach (BaseWeChatChatRecord chat in this.msgThreadlist)
            {
                // Chat ids are compared case-insensitively; if several threads share an id, the
                // count of the last match is returned.
                if (chat.chatid.Equals(wechatid, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (chat.msglist != null)
                    {
                        msgcount = chat.msglist.Count;
                    }
                }
            }
            return msgcount;
        }
        //获取所有被删除的信息
        private void GetDeleteChatItems()
        {
            if (bLoad)
            {
                return;
            }
            this.msgThreadlist.Clear();
            this.msgtotalcount = 0;
            bLoad = true;
            // Column names must be known before any query runs, because both the id query and the
            // message query are built from them.
            if (string.IsNullOrEmpty(CreateTimeName) || string.IsNullOrEmpty(MsgName) || string.IsNullOrEmpty(UserNameidName))
            {
                this.Getfts_message_tableColumnNames();
            }
            this.AddUserNameIds(this.GetDeletedUserNameIds());
            if (deletedusernameidlist.Count > 0)
            {
                foreach (int id in deletedusernameidlist)
                {
                    long lmodifytime = 0;
                    List<FtsMsg> itemlist = this.GetDeletedMsgItems(id);
                    if (itemlist != null && itemlist.Count > 0)
                    {
                        List<BaseWeChatMsgRecord> list = this.ConvertToWeChatMsg(itemlist, out lmodifytime);
                        if (list != null && list.Count > 0)
                        {
                            this.msgtotalcount += list.Count;
                            // The chat takes its id and deleted flag from the first message, which
                            // is the oldest because the query orders by time ascending, and takes
                            // its time from the newest message.
                            BaseWeChatChatRecord chat = this.ConvertToWeChatChat(list[0].chatid, lmodifytime, list[0].isdeleted);
                            chat.msglist = list;
                            this.msgThreadlist.Add(chat);
                        }
                    }
                }
            }
        }
        //转换为WeixinChat信息
        private BaseWeChatChatRecord ConvertToWeChatChat(string chatid, long lmodifytime, bool isdeleted)
        {
            BaseWeChatChatRecord record = new BaseWeChatChatRecord();
            if (string.IsNullOrEmpty(chatid))
            {
                // An empty chat id comes from the left join finding no fts_username_id row for the
                // user id.
                record.chatid = "Unknown" + unknownid.ToString();
                unknownid++;
            }
            else
            {
                record.chatid = chatid;
            }
            record.isdeleted = isdeleted;
            // lmodifytime is the largest message time, or 0 when no message raised it.
            record.modifytime = AppData.Common.DateTimeUtils.DateTimeFrom1970(lmodifytime);
            return record;
        }
        /**
        //转换为WeixinChatMsg信息
        ***/
        private List<BaseWeChatMsgRecord> ConvertToWeChatMsg(List<FtsMsg> deletemsglist, out long lmodifytime)
        {
            lmodifytime = 0;
            List<BaseWeChatMsgRecord> list = new List<BaseWeChatMsgRecord>();
            if (deletemsglist != null && deletemsglist.Count > 0)
            {
                foreach (FtsMsg msg in deletemsglist)
                {
                    BaseWeChatMsgRecord record = new BaseWeChatMsgRecord();
                    msg.Fill(record, msg.chatid);
                    // The maximum starts at 0, so only positive message times change it.
                    if (msg.modifytime > lmodifytime)
                    {
                        lmodifytime = msg.modifytime;
                    }
                    list.Add(record);
                }
            }
            return list;
        }

        private List<FtsMsg> GetDeletedMsgItems(int id)
        {
            List<FtsMsg> result = new List<FtsMsg>();
            result.AddRange(GetFtsMsg(id));
            return result;
        }
        private List<FtsMsg> GetFtsMsg(int id)
        {
            List<FtsMsg> result = new List<FtsMsg>();
            result.AddRange(GetFtsMsgByUsernameId(id));
            return result;
        }
        private List<FtsMsg> GetFtsMsgByUsernameId(int usernameid)
        {
            if (string.IsNullOrEmpty(CreateTimeName) || string.IsNullOrEmpty(MsgName) || string.IsNullOrEmpty(UserNameidName))
            {
                this.Getfts_message_tableColumnNames();
            }
            // The found column names and the integer id are placed directly into the SQL text; the
            // left join keeps messages whose id has no fts_username_id row, with a null chatid.
            string sql = string.Format(@"select distinct b.UsrName as chatid,  a.{0} as modifytime, a.{1} as msg, a.isDelete as isdeleted 
                            from fts_message_table as a left join fts_username_id as b on a.{2} = b.usernameid 
                            where  a.isDelete = 1 and a.{2} = {3} order by modifytime ASC", CreateTimeName, MsgName, UserNameidName, usernameid);
            return helper.ExecuteDataList<FtsMsg>(sql);
        }

        /*获取基本的列名*/
        private void Getfts_message_tableColumnNames()
        {
            List<ftsMsgContentColumn> fields = helper.ExecuteDataList<ftsMsgContentColumn>("pragma table_info('fts_message_table')");
            if (fields != null && fields.Count > 0)
            {
                foreach (ftsMsgContentColumn item in fields)
                {
                    // Because of the else-if order, each column fills at most one name, tested as
                    // createtime, then message, then usernameid; e.g. a column named CreateTime
                    // fills only CreateTimeName.
                    if (string.IsNullOrEmpty(this.CreateTimeName) && item.name.ToLower().Contains("createtime"))
                    {
                        this.CreateTimeName = item.name;
                    }
                    else if (string.IsNullOrEmpty(this.MsgName) && item.name.ToLower().Contains("message"))
                    {
                        this.MsgName = item.name;
                    }
                    else if (string.IsNullOrEmpty(this.UserNameidName) && item.name.ToLower().Contains("usernameid"))
                    {
                        this.UserNameidName = item.name;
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
                    // The IndexOf check keeps ids unique while keeping the order in which they
                    // were first seen.
                    if (this.deletedusernameidlist.IndexOf(id) < 0)
                    {
                        this.deletedusernameidlist.Add(id);
                    }
                }

            }
        }

        private List<int> GetDeletedUserNameIds()
        {
            // Each distinct user id that has any row flagged isDelete = 1 is returned once.
            string sql = string.Format(@"select distinct {0} as usernameid from fts_message_table where isDelete = 1 ",
                this.UserNameidName);
            return helper.ExecuteIntList(sql);
        }
        private List<FtsSession> GetFtsSessions()
        {
            string sql = "select usernameid, UsrName as chatid, isDelete from fts_username_id";
            return helper.ExecuteDataList<FtsSession>(sql);
        }

        public bool Exists
        {
            // Checks only that the database file is present, not that it holds the expected
            // tables.
            get { return System.IO.File.Exists(this.dbPath); }
        }
        #endregion
    }
}
