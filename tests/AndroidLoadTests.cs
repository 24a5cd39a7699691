/*
 * Builds a fake Android WeChat folder, loads it with deleted recovery on, and checks the merged
 * result. The folder holds a preferences XML, a message database and a deleted-message index
 * database. The test checks the account fields, contact aliases and time-ordered merging of live
 * and deleted messages. It also checks group sender parsing, a thread made only of deleted
 * messages, and the counts. It then adds items to a loaded thread and reuses the same manager to
 * load an iOS backup.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.IOS;

namespace Security.Tests
{
    public class AndroidLoadTests
    {
        /// <summary>
        /// Base time in seconds; Ms turns it into millisecond text, so Ms(T0 + 60) is
        /// "1700000060000".
        /// </summary>
        private const long T0 = 1700000000;

        private static string Ms(long seconds)
        {
            return (seconds * 1000).ToString();
        }

        [Fact]
        public void LoadDataWithDeletedMergesRecoveredMessagesInTimeOrder()
        {
            string root = TestFolder.Create();
            string dbFolder = Path.Combine(root, "MicroMsg", "0123abcd");
            Directory.CreateDirectory(dbFolder);
            Directory.CreateDirectory(Path.Combine(root, "shared_prefs"));
            // The asserts show the mapping: login_weixin_username becomes Account.Id,
            // last_login_nick_name becomes Name, and login_user_name becomes PhoneNumber.
            File.WriteAllText(Path.Combine(root, "shared_prefs", "com.tencent.mm_preferences.xml"),
                "<?xml version='1.0' encoding='utf-8' standalone='yes' ?>\n<map>\n" +
                "<string name=\"login_weixin_username\">wxid_owner02</string>\n" +
                "<string name=\"last_login_nick_name\">Droid Owner</string>\n" +
                "<string name=\"login_user_name\">13900139000</string>\n</map>");

            string messages = Path.Combine(dbFolder, "EnMicroMsg.db");
            IosBackup.Exec(messages,
                "CREATE TABLE message(msgId INTEGER PRIMARY KEY, talker TEXT, createTime INTEGER, content TEXT, isSend INTEGER, status INTEGER, type INTEGER)",
                "INSERT INTO message VALUES(1, 'wxid_alice', " + Ms(T0) + ", 'Hi owner', 0, 3, 1)",
                "INSERT INTO message VALUES(2, 'wxid_alice', " + Ms(T0 + 60) + ", 'Hi Alice', 1, 2, 1)",
                "INSERT INTO message VALUES(3, '555@chatroom', " + Ms(T0 + 100) + ", 'wxid_alice:Group hello', 0, 3, 1)",
                "INSERT INTO message VALUES(4, '555@chatroom', " + Ms(T0 + 200) + ", 'wxid_bob:Bye', 0, 3, 1)",
                "CREATE TABLE rcontact(username TEXT, type INTEGER, nickname TEXT, conRemark TEXT, alias TEXT)",
                "INSERT INTO rcontact VALUES('wxid_alice', 3, 'Alice', 'Ali', ''), ('wxid_bob', 3, 'Bob', '', ''), ('555@chatroom', 2, 'Team', '', '')",
                "CREATE TABLE img_flag(username TEXT, Reserved2 TEXT)",
                "CREATE TABLE userinfo2(sid TEXT, value TEXT)");

            string deleted = Path.Combine(dbFolder, "WxFileIndex.db");
            IosBackup.Exec(deleted,
                "CREATE TABLE FTS5MetaMessage(docid INTEGER, aux_index TEXT, talker TEXT, timestamp INTEGER, status INTEGER, type INTEGER)",
                "CREATE TABLE FTS5IndexMessage_content(id INTEGER, c0 TEXT, isdelete INTEGER)",
                "INSERT INTO FTS5MetaMessage VALUES(10, 'wxid_alice', 'wxid_alice', " + Ms(T0 + 30) + ", 3, 1)",
                "INSERT INTO FTS5MetaMessage VALUES(11, 'wxid_carol', 'wxid_carol', " + Ms(T0 + 500) + ", 3, 1)",
                "INSERT INTO FTS5IndexMessage_content VALUES(10, 'Deleted from Alice', 1), (11, 'Deleted from Carol', 1)");

            AppDataManager manager = new AppDataManager();
            SyncCompletedEventArgs result = null;
            // The message db path is also passed as the account path, and the callback stores the
            // completion args for the asserts.
            manager.LoadData(messages, deleted, messages, (s, e) => result = e, null, true).WaitDone();
            IWeChatManager wechat = manager.WeChatManager;

            Assert.Equal(SyncResult.Success, result.Result);
            Assert.Equal("wxid_owner02", wechat.Account.Id);
            Assert.Equal("Droid Owner", wechat.Account.Name);
            Assert.Equal("13900139000", wechat.Account.PhoneNumber);
            Assert.Equal(new[] { "555@chatroom Team", "wxid_alice Ali", "wxid_bob Bob" },
                wechat.Contacts.Select(c => c.UserName + " " + c.Alias).OrderBy(x => x));

            IWeChatThread alice = wechat.Threads.Find("wxid_alice");
            Assert.Equal(new[] { "Hi owner", "Deleted from Alice", "Hi Alice" }, alice.WeChatMsgItems.Select(m => m.Msg));
            Assert.Equal(new[] { false, true, false }, alice.WeChatMsgItems.Select(m => m.IsDeleted));
            Assert.Equal("wxid_alice", alice.WeChatMsgItems[1].Sender);
            Assert.Equal("Ali", alice.WeChatMsgItems[1].SenderName);
            Assert.Equal("wxid_alice", alice.WeChatMsgItems[0].Sender);
            Assert.Equal(1, alice.WeChatMsgItems[0].Des);
            Assert.True(string.IsNullOrEmpty(alice.WeChatMsgItems[2].Sender));
            Assert.Equal(0, alice.WeChatMsgItems[2].Des);
            // Find(0) gives back the same stored instance as index 0, not a copy.
            Assert.Same(alice.WeChatMsgItems[0], alice.WeChatMsgItems.Find(0));

            IWeChatThread room = wechat.Threads.Find("555@chatroom");
            Assert.Equal(WeChatThreadType.Room, room.ThreadType);
            Assert.Equal("Team", room.ChatName);
            Assert.Equal(new[] { "Group hello", "Bye" }, room.WeChatMsgItems.Select(m => m.Msg));
            Assert.Equal(new[] { "wxid_alice", "wxid_bob" }, room.WeChatMsgItems.Select(m => m.Sender));
            Assert.Equal(new[] { "Ali", "Bob" }, room.WeChatMsgItems.Select(m => m.SenderName));

            IWeChatThread carol = wechat.Threads.Find("wxid_carol");
            Assert.True(carol.IsDeleted);
            Assert.Equal("Deleted from Carol", carol.WeChatMsgItems.Single().Msg);

            // The three threads are alice, the room and carol; the 6 messages are 4 live plus 2
            // deleted.
            Assert.Equal(3, wechat.Threads.Count);
            Assert.Equal(6, wechat.MsgTotalCount);

            IWeChatMsgItem added = alice.WeChatMsgItems.Add("wxid_alice", 1, 0, 9, DateTime.Now, "Added later", 0, 1, 0, null);
            Assert.Equal("Added later", added.Msg);
            Assert.Equal(1, added.Type);
            // The extension comes out as mp4 because of the Video type, even though the path ends
            // in .dat.
            Assert.Equal("mp4", added.WeChatAttachments.Add("clip.dat", null, WeChatAttachmentType.Video).Extension);
            Assert.Null(added.WeChatAttachments.Find("none.pic_thum"));
            using (AndroidWeChatMessage live = new AndroidWeChatMessage(messages))
            {
                // Reading the live database directly counts only Alice's 2 rows there, not the
                // recovered one.
                Assert.Equal(2, live.GetWeChatChatMsgCount("wxid_alice"));
            }

            // The second load on the same manager replaces the account with the backup's owner.
            Assert.True(manager.LoadData(BackupAppKind.Wechat, new IosBackup().Folder, "udid", null, null).WaitDone());
            Assert.Equal(IosBackup.Owner, manager.WeChatManager.Account.Id);
        }
    }
}
