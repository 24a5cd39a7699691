/**********************************
 *** 微信联系人
 ***
 **********************************/
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Data.SQLite;
using System.Data;
using ZALRELIN.AppData.IOS;

namespace ZALRELIN.AppData.Device.Base
{
    public class WeChatContacts : IWeChatContacts
    {
        #region Fields declarations
        private string selectContactInfoFromId = "select distinct userName as username, type, certificationFlag as flag, imgStatus as imgstatus, encodeUserName as encodename, dbContactlocal as localcontact, dbContactOther as othercontact, dbContactRemark as remarkcontact, dbContactHeadImage as headimage, dbContactProfile as profile, dbContactSocial as social, dbContactChatRoom as chatroom, dbContactBrand as brand  from Friend where userName = @chatid";
        /// <summary>
        /// Lists live contacts with type 2 or above except 4; GetWeChatContactsCount and ClearAll
        /// use the same filter, so all three work on the same rows.
        /// </summary>
        private string selectContactItems = "select distinct userName as username, type, certificationFlag as flag, imgStatus as imgstatus, encodeUserName as encodename, dbContactlocal as localcontact, dbContactOther as othercontact, dbContactRemark as remarkcontact, dbContactHeadImage as headimage, dbContactProfile as profile, dbContactSocial as social, dbContactChatRoom as chatroom, dbContactBrand as brand  from Friend where type >= 2 and type != 4";
        /// <summary>
        /// Built in the constructor by adding an isdeleted = 1 condition to selectContactItems, and
        /// run only against the deleted-data database, whose Friend table has an isdeleted column.
        /// </summary>
        private string selectDeletedContactItems;
        /// <summary>
        /// extFlag is always written as 0; the other values are bound from the record's fields in
        /// UpdateItem.
        /// </summary>
        private string insertContactItem = "insert into Friend(userName, type, certificationFlag, imgStatus, encodeUserName, dbContactlocal, dbContactOther, dbContactRemark, dbContactHeadImage, dbContactProfile, dbContactSocial, dbContactChatRoom, dbContactBrand, extFlag) values(@username, @type, @flag, @imgstatus, @encodename, @localcontact, @othercontact, @remarkcontact, @headimage, @profile, @social, @chatroom, @brand, 0)";

        private string dbPath;
        private string deletedDBPath;
        /// <summary>
        /// Opened on dbPath in the constructor, used for every query on live contacts, and disposed
        /// in Dispose.
        /// </summary>
        protected SqliteHelper helper;
        /// <summary>
        /// Stays null unless needDeletedDB is true and the file returned by CreateDeletedDB exists;
        /// GetItems and Dispose both check for null before using it.
        /// </summary>
        protected SqliteHelper deletedhelper;
        private bool needDeletedDB;
        #endregion


        #region ctor

        public WeChatContacts(string dbpath, bool needDeletedDB)
        {
            this.dbPath = dbpath;
            this.needDeletedDB = needDeletedDB;
            selectDeletedContactItems = selectContactItems + " and isdeleted = 1";
            if (needDeletedDB)
            {
                // The deleted-data database is built from dbpath for the friend scan type; only
                // its returned path is kept, and its helper is opened only if that file exists.
                deletedDBPath = ZALRELIN.AppData.IOS.ScanDeletedData.CreateDeletedDB(dbpath, ScanDeletedData.SCANTYPE.SCANTYPE_IOS_WEIXINFRIEND);
                if (System.IO.File.Exists(deletedDBPath))
                {
                    deletedhelper = new SqliteHelper(deletedDBPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions | SQLiteConnectionFlags.LogModuleException);
                }
            }
            // The live helper is opened after the deleted-data step, so the object still works on
            // live contacts alone when no deleted-data file was made.
            this.helper = new SqliteHelper(dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions | SQLiteConnectionFlags.LogModuleException);
        }
     
        #endregion

        #region IWeixinContacts declarations

        public void Commit()
        {
        }

        /// <summary>
        /// Checks only that the database file is present, not that it holds a Friend table.
        /// </summary>
        public bool Exists
        {
            get { return System.IO.File.Exists(this.dbPath); }
        }

        /*取到联系的总个数*/
        public int GetWeChatContactsCount()
        {
            // Counts live rows only, so GetItems can return more records because it also merges
            // contacts from the deleted-data database.
            return helper.ExecuteIntScalar("select count(*) from Friend where type >= 2 and type != 4", null);
        }

        /*根据微信账号取到联系人的详细信息*/
        public BaseWeChatContactItem<BaseWeChatContactRecord> GetContactInfo(string chatid, string sessiondatapath = "")
        {
            try
            {
                // fi is null when the id has no row in Friend, which leads to the session-file
                // path below.
                FriendItem fi = helper.ExecuteDataItem<FriendItem>(this.selectContactInfoFromId, new SQLiteParameter("@chatid", chatid));

                if (fi != null) {
                    BaseWeChatContactRecord record = new BaseWeChatContactRecord();
                    fi.Fill(record);
                    return new BaseWeChatContactItem<BaseWeChatContactRecord>(record);
                } else if (!string.IsNullOrEmpty(sessiondatapath)) {
                    // A blank FriendItem builds the record from the session data file instead;
                    // when no path is given the method falls through and returns null.
                    fi = new FriendItem();
                    BaseWeChatContactRecord record = new BaseWeChatContactRecord();
                    fi.Fill(record, chatid, sessiondatapath);
                    return new BaseWeChatContactItem<BaseWeChatContactRecord>(record);
                }

            }
            catch (Exception ex)
            {
                // Any failure, including one during parsing, is logged and gives a null result,
                // just as a contact that was not found does.
                Loger.WriteLine("GetContactInfo failed: " + ex, LogerLevel.Error);
            }
            return null;
        }

        /* 取到所有已存在的联系人记录*/
        public IList<BaseWeChatContactRecord> GetItems()
        {
            List<BaseWeChatContactRecord> list = new List<BaseWeChatContactRecord>();
            // Live contacts are added first, so when IsInList finds a match the live record is
            // kept and the deleted one is dropped.
            List<FriendItem> fi = helper.ExecuteDataList<FriendItem>(this.selectContactItems);
            foreach (FriendItem f in fi)
            {
                BaseWeChatContactRecord record = new BaseWeChatContactRecord();
                f.Fill(record);
                list.Add(record);
            }
            if (needDeletedDB && deletedhelper != null)
            {
                try
                {
                    List<FriendItem> delitemlist = deletedhelper.ExecuteDataList<FriendItem>(selectDeletedContactItems);
                    if (delitemlist != null && delitemlist.Count > 0)
                    {
                        // A deleted row is skipped when the deleted-data database also has a row
                        // with the same userName that is not deleted, e.g. a friend who was
                        // removed and then added again.
                        string selCountTalker = "select count(*) from Friend where userName = @username and isdeleted = 0";
                        bool isadd = true;
                        foreach (FriendItem delmsg in delitemlist)
                        {
                            // The flag is shared across the loop, so it has to be reset for each
                            // row.
                            isadd = true;
                            // Rows with an empty username skip this check and go straight to the
                            // duplicate test below.
                            if (!string.IsNullOrEmpty(delmsg.username) && deletedhelper.ExecuteIntScalar(selCountTalker, new SQLiteParameter("@username", delmsg.username)) > 0) 
                            {
                                isadd = false;
                            }
                            if (isadd)
                            {
                                BaseWeChatContactRecord record = new BaseWeChatContactRecord();
                                delmsg.Fill(record);
                                // Marks records that come only from the deleted-data database so
                                // callers can tell them apart from live contacts.
                                record.isdeleted = true;
                                if (!IsInList(record, list))
                                {
                                    list.Add(record);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure here only drops the deleted contacts not yet added; the live
                    // contacts already in the list are still returned.
                    Loger.WriteLine("Get deleted wechat contact failed: " + ex, LogerLevel.Error);
                }
            }
            return list;
        }

        /// <summary>
        /// A match on either field counts. A record with no parsed wechatid matches on its username
        /// alone.
        /// </summary>
        private bool IsInList(BaseWeChatContactRecord record, List<BaseWeChatContactRecord> contactlist)
        {
            bool bRet = false;
            try
            {
                foreach(BaseWeChatContactRecord c in contactlist)
                {
                    // Usernames are compared first, so records with different usernames but the
                    // same parsed wechatid still count as one contact.
                    if (record.username == c.username || (!string.IsNullOrEmpty(record.wechatid) && record.wechatid == c.wechatid))
                    {
                        bRet  = true;
                        break;
                    }
                }
            }
            catch { }
            return bRet;
        }

        /*刷新或增加单条记录*/
        public int UpdateItem(BaseWeChatContactItem<BaseWeChatContactRecord> item)
        {
            // Existence is checked by userName only; when a row is found nothing is written and 1
            // is returned, so an existing contact is never overwritten here.
            int count = helper.ExecuteIntScalar("select count(*) from Friend where userName = @username", new SQLiteParameter("@username", item.UserName));
            if (count <= 0)
            {
                // Parameter names match the placeholders in insertContactItem; @type takes
                // leveltype, the raw Friend type value that FriendItem.Fill copied in.
                SQLiteParameter[] spa = new SQLiteParameter[]
                {
                    new SQLiteParameter("@username", item.CurrentRecord.username),
					new SQLiteParameter("@type", item.CurrentRecord.leveltype),
					new SQLiteParameter("@flag", item.CurrentRecord.flag),
					new SQLiteParameter("@imgstatus", item.CurrentRecord.imgstatus),
					new SQLiteParameter("@encodename", item.CurrentRecord.encodename),
					new SQLiteParameter("@localcontact", item.CurrentRecord.localcontact),
					new SQLiteParameter("@othercontact", item.CurrentRecord.othercontact),
					new SQLiteParameter("@remarkcontact", item.CurrentRecord.remarkcontact),
					new SQLiteParameter("@headimage", item.CurrentRecord.byheadimage),
					new SQLiteParameter("@profile", item.CurrentRecord.profile),
					new SQLiteParameter("@social", item.CurrentRecord.social),
					new SQLiteParameter("@chatroom", item.CurrentRecord.chatroom),
					new SQLiteParameter("@brand", item.CurrentRecord.brand),
                };
                return helper.ExecuteNonQuery(insertContactItem, spa);
            }
            else
            {
                return 1;
            }

        }

        /*清空*/
        public int ClearAll()
        {
            // The same filter as GetItems, so only rows it returns are deleted.
            return helper.ExecuteNonQuery("delete from Friend where type >= 2 and type != 4");
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // helper is always created by the constructor, while deletedhelper may be null and is
            // disposed only when it was opened.
            helper.Dispose();
            if (this.deletedhelper != null) {
                deletedhelper.Dispose();
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds one Friend row and turns it into a BaseWeChatContactRecord, either from the row's own
    /// blobs or, when there is no row, from a raw session data file.
    /// </summary>
    public class FriendItem
    {
        [Obfuscation]
        public string username;
        [Obfuscation]
        public int type;
        [Obfuscation]
        public int flag;
        [Obfuscation]
        public int imgstatus;
        [Obfuscation]
        public string encodename;
        [Obfuscation]
        public byte[] localcontact;
        [Obfuscation]
        public byte[] othercontact;
        [Obfuscation]
        public byte[] remarkcontact;
        [Obfuscation]
        public byte[] headimage;
        [Obfuscation]
        public byte[] profile;
        [Obfuscation]
        public byte[] social;
        [Obfuscation]
        public byte[] chatroom;
        [Obfuscation]
        public byte[] brand;

        [Obfuscation]
        public string alias;

        [Obfuscation]
        public string headimagestr;
        [Obfuscation]
        public string description;

        /// <summary>
        /// Maps the leading byte of each entry in a contact blob to the kind of value that follows;
        /// any byte not listed gives Unknown, which both parsers treat as the end of the data.
        /// </summary>
        private AccountType GetFieldType(byte flag)
        {
            AccountType type;
            switch (flag)
            {
                case 0x12:
                    type = AccountType.WeChatId;
                    break;
                case 0x22:
                    type = AccountType.AliasFirst;
                    break;
                case 0x32:
                    type = AccountType.NamePinyin;
                    break;
                case 0x42:
                    type = AccountType.Tag;
                    break;
                case 0x72:
                    type = AccountType.Image;
                    break;
                case 0xa:
                    type = AccountType.Name;
                    break;
                case 0x1a:
                    type = AccountType.Alias;
                    break;
                case 0x2a:
                    type = AccountType.AliasUpperFirst;
                    break;
                case 0x3a:
                    type = AccountType.Description;
                    break;
                case 0x5a:
                    type = AccountType.PhoneNumber;
                    break;
                case 0x18:
                case 0x48:
                case 0x50:
                case 0x62:
                case 0x6a:
                    type = AccountType.other;
                    break;
                default:
                    type = AccountType.Unknown;
                    break;

            }
            return type;
        }

        /// <summary>
        /// Collects bytes from offset up to and including the first byte below 0x80, then reverses
        /// them so the last byte comes first, e.g. 0x96 0x02 becomes {0x02, 0x96}; reading past the
        /// end throws to the caller's catch.
        /// </summary>
        private int GetFieldLength(byte[] bydata, int offset)
        {
            List<byte> list = new List<byte>();
            while (true)
            {
                list.Add(bydata[offset]);
                if (bydata[offset] < 0x80)
                {
                    break;
                }
                offset++;
            }
            list.Reverse();
            return GetReadLength(list.ToArray());
        }

        /// <summary>
        /// nsign is the later length byte and addnum the earlier one: an odd nsign keeps addnum
        /// whole, an even one drops its 0x80 bit. Example: nsign 2 and addnum 150 give 1*256 + 22 =
        /// 278, while nsign 1 and addnum 150 give 150.
        /// </summary>
        private int GetReadLength(int nsign, int addnum)
        {
            int data = 0;
            int mod  = (nsign) % 2;
            int mi = (nsign) / 2;
            if (mod > 0)
            {
                data = (mi) * 256 + addnum;
            }
            else
            {
                data = (mi) * 256 + (addnum - 128);
            }
            return data;
        }

        /// <summary>
        /// One byte is returned as it is and two bytes go through the pair overload; three or more
        /// combine the first two bytes, then combine that result with the remaining bytes read as
        /// one unsigned number. Any exception is logged and gives 0.
        /// </summary>
        private int GetReadLength(byte[] bylen)
        {
            int ret = 0;
            try
            {
                if (bylen != null)
                {
                    if (bylen.Length > 2)
                    {
                        //for IPhone 6plus version, 0xA1 0xA7 0x08 = 0x08A7A1, not 1369313
                        int adddata = (int)AppData.Common.BitConverterHelper.ToUInt32(bylen, 2, (bylen.Length - 2));
                        // The pair's result is used as nsign in a second combination with the
                        // value taken from the remaining bytes.
                        int mod = GetReadLength(bylen[0], bylen[1]);
                        ret = GetReadLength(mod, adddata);
                    }
                    else if (bylen.Length > 1)
                    {
                        ret = GetReadLength(bylen[0], bylen[1]);
                    }
                    else
                    {
                        ret = bylen[0];
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("GetReadLength failed: " + ex, LogerLevel.Error);
            }
            return ret;
        }

        /// <summary>
        /// Reads byRemark as a run of entries, each a type byte, a single length byte and that many
        /// UTF-8 bytes, until the data ends or a type byte is not recognised.
        /// </summary>
        private List<FriendAccount> ParseContactRemark(byte[] byRemark, string username)
        {
            List<FriendAccount> acclist = new List<FriendAccount>();
            try
            {
                if (byRemark != null)
                {
                    int namelth = 0;
                    int offset = 0;
                    do
                    {
                        FriendAccount account = new FriendAccount();
                        // An empty array throws on this first read; the catch logs it and returns
                        // an empty list.
                        byte flag = byRemark[offset];
                        account.type = this.GetFieldType(flag);
                        if (account.type == AccountType.Unknown)
                        {
                            break;
                        }
                        offset++;
                        namelth = byRemark[offset];
                        offset++;
                        // A length that runs past the end is cut to the bytes left, e.g. a length
                        // of 10 with 4 bytes remaining reads 4, which also ends the loop.
                        if (namelth > (byRemark.Length - offset))
                        {
                            namelth = byRemark.Length - offset;
                        }
                        byte[] bynamedata = new byte[namelth];
                        Array.Copy(byRemark, offset, bynamedata, 0, namelth);
                        account.value = UTF8Encoding.UTF8.GetString(bynamedata, 0, namelth);
                        // An empty value whose type is the enum's zero value is replaced by the
                        // contact's username.
                        if (string.IsNullOrEmpty(account.value) && account.type == 0)
                        {
                            account.value = username;
                        }
                        offset += namelth;
                        acclist.Add(account);
                    }
                    while (offset < byRemark.Length);
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("ParseContactRemark failed: " + ex, LogerLevel.Error);
            }
            return acclist;
        }

        /// <summary>
        /// Collects strings that are each introduced by a length byte followed by a 0x01 byte; the
        /// search only looks past index 2.
        /// </summary>
        private string[] ParseContactHeadImage(byte[] byimage)
        {
            List<string> headlist = new List<string>();
            string hdimage;
            try
            {
                if (byimage != null && byimage.Length > 0)
                {
                    int namelth = 0;
                    int offset = 2;
                    for (int i = 0; i < byimage.Length; i++)
                    {
                        // Example: a 0x01 at i with a length byte of 20 at i-1 reads 20 bytes from
                        // i+1; i is set to i+20 and the loop's increment moves it to i+21, the
                        // first byte after the string, so bytes inside a string are never taken as
                        // markers.
                        if (byimage[i] == 0x01 && i > offset)
                        {
                            namelth = byimage[i - 1];
                            // A length that reaches past the end throws; the catch logs it and
                            // keeps the strings found so far.
                            hdimage = UTF8Encoding.UTF8.GetString(byimage, (i + 1), (namelth));
                            headlist.Add(hdimage);
                            offset = i + namelth;
                            i = offset;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("ParseContactHeadImage failed: " + ex, LogerLevel.Error);
            }
            return headlist.ToArray();
        }

        /// <summary>
        /// Starts at offset, just after the contact id in the session file, and reads type, length
        /// and value entries until the data ends or an unrecognised type byte appears.
        /// </summary>
        private List<FriendAccount> ParseSessionData(byte[] bydata, int offset)
        {
            List<FriendAccount> acclist = new List<FriendAccount>();
            try
            {
                if (bydata != null && bydata.Length > 0)
                {
                    int metalen = 0;
                    AccountType type = GetFieldType(bydata[offset]);
                    while (offset < bydata.Length && type != AccountType.Unknown)
                    {
                        offset++;
                        // GetFieldLength does not move offset, so the step below skips the length
                        // bytes: one byte for lengths under 0x80, two bytes otherwise.
                        metalen = GetFieldLength(bydata, offset);
                        if (metalen >= 0x80)
                        {
                            offset += 2;
                        }
                        else
                        {
                            offset++;
                        }
                        // A zero length adds no account and moves straight on to the next type
                        // byte.
                        if (metalen > 0)
                        {
                            // Entries of type other are skipped over by their length without being
                            // decoded.
                            if (type != AccountType.other)
                            {
                                FriendAccount account = new FriendAccount();
                                byte[] bynamedata = new byte[metalen];
                                Array.Copy(bydata, offset, bynamedata, 0, metalen);
                                account.value = UTF8Encoding.UTF8.GetString(bynamedata, 0, metalen);
                                account.type = type;
                                if (string.IsNullOrEmpty(account.value) && account.type == 0)
                                {
                                    account.value = username;
                                }
                                acclist.Add(account);
                            }
                            offset += metalen;
                        }
                        type = GetFieldType(bydata[offset]);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("ParseSessionData failed: " + ex, LogerLevel.Error);
            }
            return acclist;
        }

        /// <summary>
        /// Builds a record for a contact id that is not in Friend: the id alone decides the contact
        /// type, and any extra details come from the first place the id appears in the session data
        /// file.
        /// </summary>
        public void Fill(BaseWeChatContactRecord record, string wechatid, string sessiondatapath)
        {
            if (wechatid.ToLower().Contains("@chatroom"))
            {
                record.type = WechatContactType.Room;
            }
            else if (wechatid.ToLower().StartsWith("gh_"))
            {
                record.type = WechatContactType.Public;
            }
            else
            {
                record.type = WechatContactType.Genreal;
            }
            record.username = wechatid;
            if (System.IO.File.Exists(sessiondatapath) && !string.IsNullOrEmpty(wechatid))
            { 
                // The id is encoded with Encoding.Default, so the search matches only when the
                // file stores the id in that same byte encoding.
                byte[] searchbytes = System.Text.Encoding.Default.GetBytes(wechatid);
                byte[] bydata = null;
                using(System.IO.FileStream fs = new System.IO.FileStream(sessiondatapath, System.IO.FileMode.Open))
                {
                    // The whole file is loaded into memory with one Read call into a buffer of the
                    // file's length.
                    bydata = new byte[fs.Length];
                    fs.Read(bydata, 0, bydata.Length);
                    fs.Close();
                }
                if (bydata != null && bydata.Length > 0)
                {
                    // Only the first match is used, and parsing starts right after the id's bytes.
                    int find = AppData.Common.BackupHelper.FindIndex(bydata, searchbytes, 0);
                    if (find >= 0)
                    {
                        int offset  = find + searchbytes.Length;
                        List<FriendAccount> accountlist = this.ParseSessionData(bydata, offset);
                        foreach (FriendAccount account in accountlist)
                        {
                            switch (account.type)
                            {
                                case AccountType.WeChatId:
                                    record.wechatid = account.value;
                                    break;
                                case AccountType.Name:
                                    record.name = account.value;
                                    break;
                                // AliasFirst fills alias only while it is still empty, while Alias
                                // always overwrites it, so an Alias entry wins whatever the order.
                                case AccountType.AliasFirst:
                                    if (string.IsNullOrEmpty(record.alias))
                                    {
                                        record.alias = account.value;
                                    }
                                    break;
                                case AccountType.Alias:
                                    record.alias = account.value;
                                    break;
                                case AccountType.Description:
                                    record.description = account.value;
                                    break;
                                case AccountType.Image:
                                    // Each Image entry replaces the array, so only the last one is
                                    // kept.
                                    record.wechatheadimages = new string[] { account.value };
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the row's columns into record, then works out the contact type, the head image
        /// strings and the ids and names parsed from the remark blob.
        /// </summary>
        public void Fill(BaseWeChatContactRecord record)
        {
            record.leveltype = this.type;
            record.username = this.username;
            record.profile = this.profile;
            record.chatroom = this.chatroom;
            record.localcontact = this.localcontact;
            record.imgstatus = this.imgstatus;
            record.othercontact = this.othercontact;
            record.byheadimage = this.headimage;
            record.remarkcontact = this.remarkcontact;
            record.brand = this.brand;
            record.encodename = this.encodename;
            record.flag = this.flag;
            record.social = this.social;
            record.wechatheadimages = ParseContactHeadImage(headimage);
            // Chatroom ids are tested before public ones, so an id that matches both becomes a
            // room; the fixed names are compared without regard to case.
            if (username.ToLower().Contains("@chatroom"))
            {
                record.type = WechatContactType.Room;
            }
            else if (username.ToLower().StartsWith("gh_") ||
                     username.Equals("lbsapp", StringComparison.InvariantCultureIgnoreCase) ||
                     username.Equals("shakeapp", StringComparison.InvariantCultureIgnoreCase) ||
                     username.Equals("facebookapp", StringComparison.InvariantCultureIgnoreCase) ||
                     username.Equals("weixin", StringComparison.InvariantCultureIgnoreCase) ||
                     username.Equals("filehelper", StringComparison.InvariantCultureIgnoreCase))
            {
                record.type = WechatContactType.Public;
            }
            else
            {
                record.type = WechatContactType.Genreal;
            }
            // AliasFirst entries are ignored on this path, and a later entry of the same type
            // overwrites an earlier one.
            List<FriendAccount> remarklist = this.ParseContactRemark(remarkcontact, username);
            foreach (FriendAccount remark in remarklist)
            {
                switch (remark.type)
                {
                    case AccountType.WeChatId:
                        record.wechatid = remark.value;
                        break;
                    case AccountType.Name:
                        record.name = remark.value;
                        break;
                    case AccountType.Alias:
                        record.alias = remark.value;
                        break;
                    case AccountType.Description:
                        record.description = remark.value;
                        break;
                }
            }
            // Alias falls back to name and then to username, so it is never empty when username is
            // not empty.
            if (string.IsNullOrEmpty(record.alias))
            {
                record.alias = record.name;
                if (string.IsNullOrEmpty(record.alias))
                {
                    record.alias = record.username;
                }
            }
        }
    }

    /// <summary>
    /// One parsed entry from a contact blob: its decoded UTF-8 text and the type given by its
    /// leading byte.
    /// </summary>
    public class FriendAccount
    {
        public string value;
        public AccountType type;
    }
}
