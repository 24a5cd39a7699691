/*
 * Reads and writes a chat backup spread across two SQLite databases. A session database lists the
 * chats in SessionAbstract, and a message database holds one table per chat, named Chat_ plus the
 * MD5 of the chat's user name. GetItems walks the sessions newest first and skips "weixin",
 * "newsapp", names starting with "gh_" and sessions without a message table. For each remaining
 * chat it resolves contact info and a head image through WeChatContacts and the backup's hashed
 * file names, then loads the messages, turning each MsgInfo row into a record with an attachment
 * where the type needs one. UpdateItem writes the other way, creating the session row and the
 * message table when missing and then inserting the messages. ClearAll empties both databases, and
 * the counts come straight from SQL without any caching.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ZALRELIN.AppData.Common;

namespace ZALRELIN.AppData.Device.Base
{
    #region IPhone WeChat Message
    public class WeChatMessage: IWeChatMessage, IDisposable
    {
        /// <summary>
        /// Schema used when UpdateItem creates a chat table. MesLocalID autoincrements, so inserted
        /// messages receive new local ids.
        /// </summary>
        private const string CreateChatMsgTable = "CREATE TABLE {0}(TableVer INTEGER DEFAULT 1,MesLocalID INTEGER PRIMARY KEY AUTOINCREMENT,MesSvrID INTEGER DEFAULT 0,CreateTime INTEGER DEFAULT 0,Message TEXT,Status INTEGER DEFAULT 0,ImgStatus INTEGER DEFAULT 0,Type INTEGER,Des INTEGER)";
        /// <summary>
        /// MesLocalID is left out, so the table assigns it. Every other column is bound from the
        /// record.
        /// </summary>
        private const string InsertChatMsg = "insert into {0}(TableVer, MesSvrID, CreateTime, Message, Status, ImgStatus, Type, Des)  values(@tablever, @svrid, @createtime, @msg, @status, @imgstatus, @type, @des)";
        private string msgPath;
        private string chatPath;
        private SqliteHelper msghelper;
        private SqliteHelper chathelper;
        private string wechatAccountDir;
        private string wechatbackupPath;
        private WeChatContacts chatContact;
        public WeChatMessage(string dbmsgpath, string chatdbpath, string contactpath, string wechataccdir, bool needCheckCreateDB)
        {
            msgPath = dbmsgpath;
            chatPath = chatdbpath;
            wechatAccountDir = wechataccdir;
            wechatbackupPath = Path.GetDirectoryName(dbmsgpath);
            // Same backup-root rule as the message database path: step up one folder when the
            // database sits in a two-character folder.
            if (Path.GetFileName(wechatbackupPath).Length == 2)
            {
                wechatbackupPath = Path.GetDirectoryName(wechatbackupPath);
            }
            msghelper = new SqliteHelper(msgPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions | SQLiteConnectionFlags.LogModuleException);
            chathelper = new SqliteHelper(chatPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions | SQLiteConnectionFlags.LogModuleException);
            // Contact data comes from a third database, used for sender aliases and chat contact
            // info.
            chatContact = new WeChatContacts(contactpath, false);
        }

        public void Dispose()
        {
            msghelper.Dispose();
            chathelper.Dispose();
            chatContact.Dispose();
        }
        public bool Exists => File.Exists(msgPath) && File.Exists(chatPath);

        public void Commit()
        {
        }

        /// <summary>
        /// The table name is the MD5 of the chat id, so the same id always maps to the same Chat_
        /// table.
        /// </summary>
        public int GetMaxLocalId(string chatid)
        {
            string tablename = string.Format("Chat_{0}", HashHelper.ComputeMD5(chatid, Encoding.UTF8, false));
            string sql = "select MAX(MesLocalID) from " + tablename;
            return msghelper.ExecuteIntScalar(sql);
        }

        /// <summary>
        /// Adds up the per-chat counts over every listed session name. Sessions without a message
        /// table, or whose count query fails, add 0.
        /// </summary>
        public int GetWeChatMsgTotalCount()
        {
            int count = 0;
            // The escape clause makes the underscore literal, because in LIKE an unescaped '_'
            // matches any single character. Names like "ghX1" therefore stay included.
            string sql = @"select UsrName from SessionAbstract 
                 where UsrName != 'weixin' and UsrName != 'newsapp' and UsrName not like 'gh\_%' escape '\'";
            List<string> chatnames = chathelper.ExecuteList<string>(sql);
            foreach (string chatname in chatnames)
            {
                count += GetWeChatChatMsgCount(chatname);
            }
            return count;
        }

        /// <summary>
        /// Counts sessions with the same filters but does not check for a message table. It can
        /// therefore be higher than the number of chats GetItems returns.
        /// </summary>
        public int GetWeChatChatCount()
        {
            string sql = @"select count(*) from SessionAbstract 
                 where UsrName != 'weixin'
and UsrName != 'newsapp' and UsrName not like 'gh\_%' escape '\'";
            return chathelper.ExecuteIntScalar(sql);
        }

        /// <summary>
        /// Returns 0 for "weixin", for ids starting with "gh_", when the chat has no table, or when
        /// the count query throws; the error is logged in that case.
        /// </summary>
        public int GetWeChatChatMsgCount(string wechatid)
        {
            if (wechatid.Equals("weixin", StringComparison.InvariantCultureIgnoreCase))
                return 0;
            if (wechatid.StartsWith("gh_"))
                return 0;
            string tablename = string.Format("Chat_{0}", HashHelper.ComputeMD5(wechatid, Encoding.UTF8, false));
            if (msghelper.TableExists(tablename))
            {
                try
                {
                    string sql = "select count(*) from " + tablename;
                    return msghelper.ExecuteIntScalar(sql);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(string.Format("GetWeChatChatMsgCount {0} failed: {1}", tablename, ex), LogerLevel.Error);
                    return 0;
                }

            }
            return 0;
        }

        private bool IsAnnouncement(string chatusrname, int localid)
        {
            bool result = false;
            if (chatusrname.EndsWith("@chatroom"))
            {
                string chatusrnamemd5 = HashHelper.ComputeMD5(chatusrname, Encoding.UTF8, false);
                string announcementtablename = string.Format("ChatExt2_{0}", chatusrnamemd5);
                if (msghelper.TableExists(announcementtablename))
                {
                    string sql = string.Format("select MsgSource from {0} where MesLocalID = {1}", announcementtablename, localid);
                    string sourcestr = msghelper.ExecuteGetField(sql);
                    if (!string.IsNullOrEmpty(sourcestr) && sourcestr.ToLower().Contains("announcement"))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }



        /// <summary>
        /// Loads a chat's rows in create-time order and fills one record per row. It then resolves
        /// the sender to a contact alias and attaches file info for media types. A row that throws
        /// is logged and left out, and the others are kept.
        /// </summary>
        private List<BaseWeChatMsgRecord> GetWeChatMsgItems(string chatusrname)
        {
            string chatusrnamemd5 = HashHelper.ComputeMD5(chatusrname, Encoding.UTF8, false);
            string tablename = string.Format("Chat_{0}", chatusrnamemd5);

            string sql = @"select TableVer as tableid, MesLocalID as localid, MesSvrID as serverid, CreateTime as createtime, Message as msg, Status as status, ImgStatus as imgstatus, Type as type, Des as des  from " + tablename + "  order by createtime";
            List<MsgInfo> msglist = msghelper.ExecuteDataList<MsgInfo>(sql);
            List<BaseWeChatMsgRecord> chatmsglist = new List<BaseWeChatMsgRecord>();
            foreach (MsgInfo info in msglist)
            {
                try
                {
                    BaseWeChatMsgRecord wechatmsg = new BaseWeChatMsgRecord();
                    // IsAnnouncement runs one extra query per message in group chats.
                    info.Fill(wechatmsg, chatusrname, IsAnnouncement(chatusrname, info.localid));

                    if(!string.IsNullOrEmpty(wechatmsg.sender))
                    {
                        BaseWeChatContactItem<BaseWeChatContactRecord> sendercontact = chatContact.GetContactInfo(wechatmsg.sender);
                        if (sendercontact != null)
                        {
                            wechatmsg.sendername = sendercontact.Alias;
                        }
                    }

                    // Text-like types skip the attachment lookup. Every other type, including
                    // Unknown, gets an attachment record.
                    if((wechatmsg.msgType != WeChatAttachmentType.Normal) && (wechatmsg.msgType != WeChatAttachmentType.Notice) && (wechatmsg.msgType != WeChatAttachmentType.RealtimeLocation) && (wechatmsg.msgType != WeChatAttachmentType.Location)	&& (wechatmsg.msgType != WeChatAttachmentType.RedPack)	&& (wechatmsg.msgType != WeChatAttachmentType.UserNotice) && (wechatmsg.msgType != WeChatAttachmentType.Announcement) )
                    {
                        string FileExt = string.Empty;
                        if (wechatmsg.msgType == WeChatAttachmentType.File)
                        {
                            string[] keyStr = new string[] { "<fileext>", "</fileext>" };
                            // Splitting on both tags pulls out the text between them. For example,
                            // "a<fileext>pdf</fileext>b" gives a, pdf, b, and the middle part,
                            // pdf, is taken as the extension.
                            string[] sourceDoc = wechatmsg.msg.Split(keyStr, StringSplitOptions.RemoveEmptyEntries);
                            if (sourceDoc != null&& sourceDoc.Length > 2)
                            {
                                FileExt = sourceDoc[1];
                            }
                        }
                        BaseWeChatAttachmentRecord attachmentinfo = new BaseWeChatAttachmentRecord();
                        attachmentinfo.GetAttachmentInfo(wechatAccountDir, chatusrname, info.localid, wechatmsg.msgType, FileExt);
                        wechatmsg.attachmentRecord = attachmentinfo;
                    }
                    chatmsglist.Add(wechatmsg);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(ex.Message, LogerLevel.Error);
                }
            }
            if (msglist != null)
            {
                msglist.Clear();
                msglist = null;
            }
            return chatmsglist;
        }

        private bool IsExistChat(string chatusrname)
        {
            string chatusrnamemd5 = HashHelper.ComputeMD5(chatusrname, Encoding.UTF8, false);
            string chattablename = string.Format("Chat_{0}", chatusrnamemd5);
            return msghelper.TableExists(chattablename);
        }

        /// <summary>
        /// Builds the full chat list. For each kept session it fills the record, resolves contact
        /// info, adds a head image where missing and loads all messages. A session that throws is
        /// logged and skipped.
        /// </summary>
        public IList<BaseWeChatChatRecord> GetItems()
        {
            List<BaseWeChatChatRecord> chatlist = new List<BaseWeChatChatRecord>();

            string sql = @"select UsrName as username, CreateTime as lmodifytime, unreadcount, ConStrRes1 as strres, ConStrRes2 as byres from SessionAbstract order by CreateTime desc";
            List<ChatInfo> chatinfolist = chathelper.ExecuteDataList<ChatInfo>(sql);
            foreach (ChatInfo _info in chatinfolist)
            {
                if (_info.username.Equals("weixin", StringComparison.InvariantCultureIgnoreCase))
                    continue;
                if (_info.username.Equals("newsapp", StringComparison.InvariantCultureIgnoreCase))
                    continue;
                if (_info.username.StartsWith("gh_"))
                    continue;
                if (!IsExistChat(_info.username))
                    continue;
                try
                {
                    BaseWeChatChatRecord chatitem = new BaseWeChatChatRecord();
                    _info.Fill(chatitem);
                    // The session's strres is joined to the account folder to form the relative
                    // backup path of the per-chat database. Its hashed file name is tried at the
                    // backup root first and then in the subfolder named by its first two
                    // characters.
                    string chatkey = UnixPath.Combine("Documents", wechatAccountDir, chatitem.strres);
                    string chathashfile = HashHelper.GetHashFileName(@"AppDomain-com.tencent.xin", chatkey);
                    string chatdbpath = PathUtils.Combine(wechatbackupPath, chathashfile);
                    if (!File.Exists(chatdbpath))
                    {
                        string subfolder = chathashfile.Substring(0, 2);
                        chatdbpath = PathUtils.Combine(wechatbackupPath, subfolder, chathashfile);
                    }
                    chatitem.chatidInfo = chatContact.GetContactInfo(chatitem.chatid, chatdbpath);
                    // When the contact has no avatar, the per-chat head image is looked up in the
                    // group container under the MD5 of the chat's user name, which every chat has.
                    if (chatitem.chatidInfo.ContactHeadImage == null || chatitem.chatidInfo.ContactHeadImage.Length == 0)
                    {
                        string chatweixinidmd5 = HashHelper.ComputeMD5(chatitem.chatid, Encoding.UTF8, false);
                        //share/<账号目录>/session/headImg/<联系人md5>.pic  这个存储的是Chat记录每个联系人时的头像。都是以groups这个持久化路径储存
                        string groupheadimgkey = string.Format("share/{0}/session/headImg/{1}.pic", wechatAccountDir, chatweixinidmd5);
                        string groupheadimgfile = BackupHelper.GetBackupFileName(@"AppDomainGroup-group.com.tencent.xin", groupheadimgkey);
                        string groupheadimgdbpath = Path.Combine(wechatbackupPath, groupheadimgfile);
                        if (!File.Exists(groupheadimgdbpath))
                        {
                            string subfolder = groupheadimgfile.Substring(0, 2);
                            groupheadimgdbpath = PathUtils.Combine(wechatbackupPath, subfolder, groupheadimgfile);
                        }
                        if (File.Exists(groupheadimgdbpath))
                        {
                            chatitem.chatidInfo.ContactHeadImage = new string[] { groupheadimgdbpath };
                        }
                    }
                    // Messages are loaded last, so any exception before this point drops the chat
                    // without loading its messages.
                    chatitem.msglist = GetWeChatMsgItems(chatitem.chatid);
                    chatlist.Add(chatitem);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("GetItems {0} failed: {1}", _info.username, e), LogerLevel.Error);
                }
            }

            if (chatinfolist != null)
            {
                chatinfolist.Clear();
                chatinfolist = null;
            }

            return chatlist;
        }

        /// <summary>
        /// Performs a full GetItems load, then keeps the attachment records that have a device file
        /// path or a thumbnail path.
        /// </summary>
        public IList<BaseWeChatAttachmentRecord> GetAttachments()
        {
            List<BaseWeChatAttachmentRecord> attachmentlist = new List<BaseWeChatAttachmentRecord>();

            IList<BaseWeChatChatRecord> chatlist = GetItems();
            foreach (BaseWeChatChatRecord chat in chatlist)
            {
                foreach (BaseWeChatMsgRecord msg in chat.msglist)
                {
                    if (msg.attachmentRecord != null)
                    {
                        if (!string.IsNullOrEmpty(msg.attachmentRecord.devfilepath) || !string.IsNullOrEmpty(msg.attachmentRecord.devthumbpath))
                        {
                            attachmentlist.Add(msg.attachmentRecord);
                        }
                    }
                }
            }

            return attachmentlist;
        }

        /// <summary>
        /// Writes one chat into the backup. If its message table is missing, it inserts a
        /// SessionAbstract row (with ConIntRes1 and ConIntRes2 set to 0) and creates the table.
        /// When the table already exists, the session row is left untouched. Returns 0 for a null
        /// item or a failed create, and otherwise a positive value after all messages are inserted.
        /// </summary>
        public int UpdateItem(BaseWeChatMessageThreadItem<BaseWeChatChatRecord> item)
        {
            int num = 0;
            if (item != null)
            {
                string chatusrnamemd5 = HashHelper.ComputeMD5(item.Record.chatid, Encoding.UTF8, false);
                string tablename = string.Format("Chat_{0}", chatusrnamemd5);
                string sqlexists = @"select count(*) from sqlite_master where type = 'table' and name = @tablename";
                // The table name is bound as a parameter here rather than formatted into the SQL.
                int msgtableexists = msghelper.ExecuteIntScalar(sqlexists, new SQLiteParameter("@tablename", tablename));
                if (msgtableexists <= 0)
                {
                    string createsql = @"insert into SessionAbstract(UsrName,CreateTime, unreadcount, ConIntRes1, ConIntRes2, ConStrRes1, ConStrRes2) values(@usrname, @createtime, @unreadcount, 0, 0, @strres, @byres)";
                    chathelper.ExecuteNonQuery(createsql,
                                          new SQLiteParameter("@usrname", item.Record.chatid),
                                         new SQLiteParameter("@createtime", (long)DateTimeUtils.ToEpoch1970(item.Record.modifytime)),
                                        new SQLiteParameter("@unreadcount", item.Record.unreadcount),
                                         new SQLiteParameter("@strres", item.Record.strres),
                                          new SQLiteParameter("@byres", item.Record.byres));
                    string sql = string.Format(CreateChatMsgTable, tablename);
                    msghelper.ExecuteNonQuery(sql);
                    // CREATE TABLE affects no rows, so success is whether the table now exists.
                    num = msghelper.TableExists(tablename) ? 1 : 0;
                }
                else
                {
                    // With a unique table name this count is 1.
                    num = msgtableexists;
                }
                // Inserts are gated on num being positive, that is on the message table existing.
                if (num > 0)
                {
                    #region insert messages
                    string sql = string.Format(InsertChatMsg, tablename);
                    foreach (BaseWeChatMsgRecord _item in item.Record.msglist)
                    {
                        //群聊中不是自己发送的消息，发送人的wxid会以 sender: 的形式添加在message前

                        string msg = _item.msg;
                        // This is the reverse of MsgInfo.Fill's split. A received group message
                        // (non-zero des) with sender abc and text hi is stored as "abc:hi", so a
                        // later read separates them again.
                        if (_item.des != 0)
                        {
                            if (item.ChatId.Contains("@chatroom"))
                            {
                                msg = _item.sender + ":" + _item.msg;
                            }
                        }
                        SQLiteParameter[] parameters = new SQLiteParameter[]
                    {
                    new SQLiteParameter("@tablever", _item.tableid),
                    new SQLiteParameter("@svrid", _item.serverid),
                    new SQLiteParameter("@createtime", (long)DateTimeUtils.ToEpoch1970(_item.modifytime)),
                    new SQLiteParameter("@msg", msg),
                    new SQLiteParameter("@status", _item.status),
                    new SQLiteParameter("@imgstatus", _item.imgstatus),
                    new SQLiteParameter("@type", _item.type),
                    new SQLiteParameter("@des", _item.des)
                    };
                        msghelper.ExecuteNonQuery(sql, parameters);
                    }
                    #endregion
                }
                else
                {
                    Loger.WriteLine("Create chat table failed: " + item.Record.chatid, LogerLevel.Error);
                }
            }
            return num;
        }

        /// <summary>
        /// Deletes every session row and drops every table whose name starts with "Chat" (SQLite
        /// LIKE ignores ASCII letter case). Always returns 0.
        /// </summary>
        public int ClearAll()
        {
            chathelper.ExecuteNonQuery("delete from SessionAbstract");
            string sql = @"select name from sqlite_master where type = 'table' and name like 'Chat%'";
            List<string> chatitemlist = msghelper.ExecuteList<string>(sql);
            foreach (string chatname in chatitemlist)
            {
                msghelper.ExecuteNonQuery("drop table " + chatname);
            }
            return 0;
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }

    /// <summary>
    /// One row of a chat table. The field names match the aliases in the GetWeChatMsgItems query.
    /// </summary>
    internal class MsgInfo
    {
        [Obfuscation]
        public int tableid;
        [Obfuscation]
        public int localid;
        [Obfuscation]
        public long serverid;
        [Obfuscation]
        public long createtime;
        [Obfuscation]
        public string msg;
        [Obfuscation]
        public int status;
        [Obfuscation]
        public int type;
        [Obfuscation]
        public int des;

        [Obfuscation]
        public string talker;
        /// <summary>
        /// Marks every record as deleted and sets its type to Normal without inspecting it. An
        /// empty sender means the talker is the current account.
        /// </summary>
        public void Fill(BaseWeChatMsgRecord record, string chatid, string currentAccount, string talker)
        {
            record.tableid = tableid;
            record.localid = localid;
            record.des = des;
            record.msg = msg;
            record.serverid = serverid;
            record.type = type;
            record.status = status;
            record.chatid = chatid;
            record.isdeleted = true;
            record.modifytime = DateTimeUtils.DateTimeFrom1970(createtime);
            if (talker.Equals(currentAccount))
            {
                record.sender = "";
            }
            else
            {
                record.sender = talker;
            }
            record.msgType = WeChatAttachmentType.Normal;
        }

        /// <summary>
        /// Works like Fill without the announcement check. It passes false to GetMsgType, so types
        /// above 10000 go through the switch instead of all becoming Notice.
        /// </summary>
        public void FillAndroid(BaseWeChatMsgRecord record, string chatid)
        {
            record.tableid = tableid;
            record.localid = localid;
            record.des = des;
            record.msg = msg;
            record.serverid = serverid;
            record.type = type;
            record.status = status;
            record.chatid = chatid;
            record.modifytime = DateTimeUtils.DateTimeFrom1970(createtime);
            // A zero des leaves sender unset, so GetWeChatMsgItems does no alias lookup for such
            // messages. In group chats the "sender:" prefix is split off only when des is
            // non-zero.
            if (chatid.EndsWith("@chatroom") && (des != 0))
            {
                int nPos = msg.IndexOf(":");
                if (nPos > 0)
                {
                    record.sender = msg.Substring(0, nPos);
                    int length = msg.Length - (nPos + 1);
                    record.msg = msg.Substring(nPos + 1, length);
                }
            }
            else if (des != 0)
            {
                record.sender = chatid;
            }
            record.msgType = GetMsgType(type, msg, false);
        }

        public void Fill(BaseWeChatMsgRecord record, string chatid, bool IsAnnouncement = false)
        {
            record.tableid = tableid;
            record.localid = localid;
            record.des = des;
            record.msg = msg;
            record.serverid = serverid;
            record.type = type;
            record.status = status;
            record.chatid = chatid;
            record.modifytime = DateTimeUtils.DateTimeFrom1970(createtime);
            if (chatid.EndsWith("@chatroom")&& (des != 0))
            {
                int nPos = msg.IndexOf(":");
                if (nPos > 0)
                {
                    record.sender = msg.Substring(0, nPos);
                    int length = msg.Length - (nPos + 1);
                    record.msg = msg.Substring(nPos + 1, length);
                }
            }
            else if (des != 0)
            {
                record.sender = chatid;
            }
            // An announcement overrides the type code and gets the "@All " prefix. For example,
            // text "meet at 9" becomes "@All meet at 9".
            if (IsAnnouncement)
            {
                record.msgType = WeChatAttachmentType.Announcement;
                record.msg = "@All "+ record.msg;
            }
            else
            {
                record.msgType = GetMsgType(type, msg);
            }
        }
        /// <summary>
        /// Maps a numeric type to an attachment type. When isIOSDevice is true, any type above
        /// 10000 is Notice. Otherwise 10000 and 10002 are Notice through the switch, and other
        /// values fall back to scanning the text.
        /// </summary>
        private WeChatAttachmentType GetMsgType(int type, string msg, bool isIOSDevice = true)
        {
            WeChatAttachmentType msgtype = WeChatAttachmentType.Normal;
            if ((type > 10000) && isIOSDevice)
            {
                msgtype = WeChatAttachmentType.Notice;
                return msgtype;
            }
            switch (type)
            {
                case 1: //text messages.
                    msgtype = WeChatAttachmentType.Normal;
                    break;
                case 3: //pic messages.
                    msgtype = WeChatAttachmentType.Image;
                    break;
                case 34: //Audio.
                    msgtype = WeChatAttachmentType.Audio;
                    break;
                case 42: //BusinessCard.
                    msgtype = WeChatAttachmentType.ContactCard;
                    break;
                case 43: //video
                    msgtype = WeChatAttachmentType.Video;
                    break;
                case 47: //Gif
                    msgtype = WeChatAttachmentType.Gif;
                    break;
                case 48:
                    msgtype = WeChatAttachmentType.Location;
                    break;
                case 49:
                    //  图文混排
                    //   公众平台发的文章和分享出来文章
                    //    文件附件
                    //    微信红包
                    //    朋友转账
                    //    分享的音乐
                    //     引用回复
                    //      微信礼物
                    msgtype = GetMsgTypeByText(msg);
                    break;
                case 50:
                    // A message of type 50 whose text contains invitetype 0 becomes VideoMsg; any
                    // other type 50 becomes AudioMsg.
                    if (msg.Contains("<invitetype>0</invitetype>"))
                        msgtype = WeChatAttachmentType.VideoMsg;//视频聊天
                    else
                        msgtype = WeChatAttachmentType.AudioMsg;//语音聊天
                    break;
                case 64:
                    msgtype = WeChatAttachmentType.UserNotice;
                    break;
                case 10000://加入群聊，移除群聊，修改群公告，发起收款，确认收款，开启实时位置共享，结束实时位置共享
                case 10002://撤回消息
                    msgtype = WeChatAttachmentType.Notice;//通知类，群聊。
                    break;
                default:
                    msgtype = GetMsgTypeByText(msg);
                    break;
            }
            return msgtype;
        }

        /// <summary>
        /// Checks the markers in a fixed order and the first match wins. For example, text
        /// containing both &lt;type&gt;6&lt;/type&gt; and &lt;type&gt;5&lt;/type&gt; gives File.
        /// Text that matches none of them gives Unknown.
        /// </summary>
        private WeChatAttachmentType GetMsgTypeByText(string msg)
        {
            WeChatAttachmentType msgtype = WeChatAttachmentType.Unknown;
            if (msg.Contains("<type>17</type>"))
            {
                msgtype = WeChatAttachmentType.RealtimeLocation;
            }
            else if (msg.Contains("<type>6</type>"))
            {
                msgtype = WeChatAttachmentType.File;
            }
            else if (msg.Contains("<type>5</type>"))
            {
                msgtype = WeChatAttachmentType.ForwardPublicNews;
            }
            else if (msg.Contains("<type>4</type>"))
            {
                msgtype = WeChatAttachmentType.ForwardVideo;
            }
            else if (msg.Contains("<type>2000</type>"))
            {
                msgtype = WeChatAttachmentType.TransferMoney;
            }
            else if (msg.Contains("<type><![CDATA[2001]]></type>"))
            {
                msgtype = WeChatAttachmentType.RedPack;
            }
            return msgtype;
        }
    }

    /// <summary>
    /// One SessionAbstract row. The field names match the aliases in GetItems' query.
    /// </summary>
    class ChatInfo
    {
        [Obfuscation]
        public string username;
        [Obfuscation]
        public long lmodifytime;
        [Obfuscation]
        public int unreadcount;
        [Obfuscation]
        public string strres;
        [Obfuscation]
        public byte[] byres;
        public void Fill(BaseWeChatChatRecord record)
        {
            record.chatid = username;
            record.strres = strres;
            record.byres = byres;
            record.unreadcount = unreadcount;
            record.modifytime = DateTimeUtils.DateTimeFrom1970(lmodifytime);
            if (username.Equals("newsapp", StringComparison.InvariantCultureIgnoreCase))
            {
                record.chattype = WeChatThreadType.News;
            }
            else
            {
                if (username.Equals("weixin", StringComparison.InvariantCultureIgnoreCase) || username.StartsWith("gh_"))
                {
                    record.chattype = WeChatThreadType.Subscription;
                }
                else
                {
                    if (username.EndsWith("@chatroom"))
                    {
                        record.chattype = WeChatThreadType.Room;
                    }
                    else
                    {
                        record.chattype = WeChatThreadType.Normal;
                    }
                }
            }
        }

        public void FillAndroid(BaseWeChatChatRecord record)
        {
            record.chatid = username;
            record.strres = strres;
            record.byres = byres;
            record.unreadcount = unreadcount;
            // The time is divided by 1000.0, which treats it as milliseconds. For example,
            // 1500000000123 becomes 1500000000.123 seconds. This method has no News or
            // Subscription case.
            record.modifytime = DateTimeUtils.DateTimeFrom1970(lmodifytime/1000.0);
            if (username.EndsWith("@chatroom"))
            {
                record.chattype = WeChatThreadType.Room;
            }
            else
            {
                record.chattype = WeChatThreadType.Normal;
            }
        }
    }
    #endregion
}
