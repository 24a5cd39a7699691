/*
 * Reads contacts from an Android client's SQLite database, mainly the rcontact table joined to
 * img_flag for the avatar string. GetItems maps each row to a BaseWeChatContactRecord and sorts it
 * into Room, Public or Genreal by its username and type. GetWeChatContactsCount uses a separate
 * filtered count, so the two results need not agree. One SqliteHelper opened in the constructor
 * serves both queries until Dispose. GetContactInfo and the update members do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ZALRELIN.AppData.Common;

using ZALRELIN.AppData.Device.Base;
using System.Data.SQLite;

namespace ZALRELIN.AppData.Device.Base
{
    public class AndroidWeChatContacts : IWeChatContacts
    {
        private string dbPath;
        protected SqliteHelper helper = null;
        /// <summary>
        /// nickname is read as alias, conRemark as description and rcontact.alias as encodename.
        /// The type &gt;= 1 test sits in the ON clause of the left join, so it only limits which
        /// img_flag rows join. Contacts of lower types are still returned.
        /// </summary>
        private string selectContactItems = "select rcontact.username, type, nickname as alias, conRemark as description,  alias as encodename, Reserved2 as headimagestr from rcontact left join img_flag on rcontact.username= img_flag.username and  type >= 1";
        private string ContactCountSql = "select Count(*) from rcontact where username != 'filehelper' and username != 'notifymessage' and username !='weixin' and username not like '%@chatroom%' and  type >= 1 and type!=33 and type!=4";
        public AndroidWeChatContacts(string dbpath)
        {
            this.dbPath = dbpath; 
            helper = new SqliteHelper(dbPath,
                SQLiteDateFormats.UnixEpoch, //default:ISO8601
                DateTimeKind.Utc,
                SQLiteJournalModeEnum.Wal,
                SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions | SQLiteConnectionFlags.LogModuleException);
        }
        #region IWeChatContacts Members

        public void Commit()
        {
        }

        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        public int GetWeChatContactsCount()
        {
            return  helper.ExecuteIntScalar(ContactCountSql);
        }




        public BaseWeChatContactItem<BaseWeChatContactRecord> GetContactInfo(string chatid, string filepath = "")
        {

            // Per-contact lookup is not done here, so this always returns null.
            return null;
        }
        /// <summary>
        /// 获取所有联系人信息
        /// </summary>
        /// <returns></returns>
        public IList<BaseWeChatContactRecord> GetItems()
        {
            List<BaseWeChatContactRecord> list = new List<BaseWeChatContactRecord>();
            var items = helper.ExecuteDataList<FriendItem>(selectContactItems);
            foreach (var uinfo in items)
            {
                BaseWeChatContactRecord record = new BaseWeChatContactRecord();
                // ToLower makes the @chatroom test ignore case, and type 4 also counts as a room.
                // A null username throws, and since nothing catches it, all of GetItems fails.
                if (uinfo.username.ToLower().Contains("@chatroom")||uinfo.type == 4)
                {
                    record.type = WechatContactType.Room;
                }
                else if (uinfo.username.ToLower().StartsWith("gh_") ||
                         uinfo.username.Equals("lbsapp", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("shakeapp", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("facebookapp", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("weixin", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("filehelper", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("qqmail", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("floatbottle", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("medianote", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("newsapp", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("qqfriend", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("masssendapp", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("feedsapp", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("voipapp", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("officialaccounts", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("voicevoipapp", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("voiceinputapp", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("linkedinplugin", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("notifymessage", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("appbrandcustomerservicemsg", StringComparison.InvariantCultureIgnoreCase) ||
                         uinfo.username.Equals("fmessage", StringComparison.InvariantCultureIgnoreCase)) // fmessage
                {
                    record.type = WechatContactType.Public;
                }
                else
                {
                    record.type = WechatContactType.Genreal;
                }
                record.wechatid = uinfo.username;
                record.username = uinfo.username;
                // name takes the nickname. alias takes the remark, or falls back to the nickname
                // when the remark is empty. E.g. nickname Ann with no remark gives name Ann and
                // alias Ann.
                record.name = uinfo.alias;
                record.alias = uinfo.description;
                if (string.IsNullOrEmpty(record.alias))
                {
                    record.alias = uinfo.alias;
                }

                // username starts as the raw id and is replaced by the rcontact alias column when
                // that is set, while wechatid always keeps the raw id.
                if (!string.IsNullOrEmpty(uinfo.encodename))
                {
                    record.username = uinfo.encodename;
                }
                if (!string.IsNullOrEmpty(uinfo.headimagestr))
                {
                    // A single avatar string is wrapped in an array. Without one, wechatheadimages
                    // stays null.
                    record.wechatheadimages = new string[] { uinfo.headimagestr };
                }

                list.Add(record);

            }
            return list;
        }

        public int UpdateItem(BaseWeChatContactItem<BaseWeChatContactRecord> item)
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

        public void Dispose()
        {
            helper.Dispose();
        }
    }
}
