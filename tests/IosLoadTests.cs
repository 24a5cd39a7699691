/*
 * Drives the WeChat loader against IosBackup folders and checks what it returns. Load runs
 * AppDataManager.LoadData, blocks on the task and hands back the completion arguments with the
 * resulting WeChat manager; three tests use it. Two other tests open databases directly. One
 * writes a new chat through WeChatMessage, and one builds its own RecoverIosWeixin.db for
 * WeChatDeletedDB.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.IOS;
using ZALRELIN.Data.WeChat;

namespace Security.Tests
{
    public class IosLoadTests
    {
        private static IWeChatManager Load(IosBackup backup, bool loadDeleted, out SyncCompletedEventArgs result)
        {
            AppDataManager manager = new AppDataManager();
            SyncCompletedEventArgs completed = null;
            // The callback only stores the completion arguments, so result stays null if it has
            // not run by the time WaitDone returns.
            IAsyncTask task = manager.LoadData(BackupAppKind.Wechat, backup.Folder, "udid", (s, e) => completed = e, null, loadDeleted);
            task.WaitDone();
            result = completed;
            return manager.WeChatManager;
        }

        [Fact]
        public void LoadDataReadsAccountContactsThreadsMessagesAndAttachments()
        {
            IosBackup backup = new IosBackup();
            SyncCompletedEventArgs result;
            IWeChatManager wechat = Load(backup, false, out result);

            Assert.Equal(SyncResult.Success, result.Result);
            Assert.Equal(IosBackup.Owner, wechat.Account.Id);
            Assert.Equal("13800138000", wechat.Account.PhoneNumber);
            Assert.Equal("Owner Name", wechat.Account.Name);

            // Sorted, the room id sorts first because it begins with digits. Bob and the room lack
            // the 0x1a field, so their expected alias is their 0x0a text.
            Assert.Equal(new[] { IosBackup.Room + " Project Group", IosBackup.Alice + " Ali", IosBackup.Bob + " Bob" },
                wechat.Contacts.Select(c => c.UserName + " " + c.Alias).OrderBy(x => x));
            var aliceContact = wechat.Contacts.Find(IosBackup.Alice);
            Assert.Equal("alice_wx", aliceContact.WeChatId);
            Assert.Equal("Alice Zhang", aliceContact.WeChatAccount);

            Assert.Equal(2, wechat.Threads.Count);
            IWeChatThread alice = wechat.Threads.Find(IosBackup.Alice);
            Assert.Equal(WeChatThreadType.Normal, alice.ThreadType);
            // Expected in CreateTime order T0, T0+30, T0+60, not in insert order.
            Assert.Equal(new[] { "Hello from Alice", "Hello back", IosBackup.ImageXml }, alice.WeChatMsgItems.Select(m => m.Msg));
            Assert.Equal(IosBackup.Alice, alice.WeChatMsgItems[0].Sender);
            Assert.Equal("Ali", alice.WeChatMsgItems[0].SenderName);
            // The Des 0 row is expected to have no sender.
            Assert.True(string.IsNullOrEmpty(alice.WeChatMsgItems[1].Sender));

            IWeChatMsgItem image = alice.WeChatMsgItems[2];
            Assert.Equal(WeChatAttachmentType.Image, image.AttachmentType);
            IWeChatAttachment attachment = image.WeChatAttachments.Single();
            Assert.Equal(backup.Place("Documents/" + backup.AccountDir + "/Img/" + IosBackup.Md5(IosBackup.Alice) + "/3.pic", true), attachment.Path);
            Assert.Equal("pic", attachment.Extension);
            // The image text is expected parsed into an ImageMessage, while the plain text at
            // index 0 gets no Rawdata.
            ImageMessage content = Assert.IsType<ImageMessage>(image.Rawdata);
            Assert.Equal("2048", content.img.length);
            Assert.Equal("8192", content.img.hdlength);
            Assert.Equal("a1b2c3", content.img.aeskey);
            Assert.Null(alice.WeChatMsgItems[0].Rawdata);

            IWeChatThread room = wechat.Threads.Find(IosBackup.Room);
            Assert.Equal(WeChatThreadType.Room, room.ThreadType);
            Assert.Equal("Project Group", room.ChatName);
            // The sender prefix before the colon is expected to be moved out of Msg into Sender,
            // with SenderName taken from the contact alias.
            Assert.Equal(new[] { "Hello group", "Hi all", "My reply" }, room.WeChatMsgItems.Select(m => m.Msg));
            Assert.Equal(new[] { IosBackup.Alice, IosBackup.Bob }, room.WeChatMsgItems.Take(2).Select(m => m.Sender));
            Assert.Equal(new[] { "Ali", "Bob" }, room.WeChatMsgItems.Take(2).Select(m => m.SenderName));
            // Pairs each message with the next one and checks that times never decrease.
            Assert.True(room.WeChatMsgItems.Zip(room.WeChatMsgItems.Skip(1), (a, b) => a.MsgTime <= b.MsgTime).All(x => x));
            // Unix seconds are expected as local DateTime; the first room message is at T0+100.
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(IosBackup.T0 + 100).LocalDateTime, room.WeChatMsgItems[0].MsgTime);

            // Three messages per thread; the weixin session adds none.
            Assert.Equal(6, wechat.MsgTotalCount);
            Assert.Null(((IMobileStatistics)wechat.Threads).LoadStat(null, null));

            IWeChatMsgItem added = alice.WeChatMsgItems.Add(IosBackup.Alice, 1, 0, 9, DateTime.Now, "Added later", 0, 1, 0, null);
            Assert.Equal("Added later", added.Msg);
            Assert.Equal(1, added.Type);
            // The extension is expected to follow the attachment type, not the file name: clip.dat
            // gives mp4.
            IWeChatAttachment video = added.WeChatAttachments.Add("clip.dat", null, WeChatAttachmentType.Video);
            Assert.Equal("mp4", video.Extension);
            Assert.Null(added.WeChatAttachments.Find("none.pic_thum"));

            // AcceptChanges sets the current text as the baseline. After an edit and Delete,
            // RejectChanges is expected to restore that text.
            IDataItem first = (IDataItem)alice.WeChatMsgItems[0];
            first.AcceptChanges();
            first.SetModified();
            alice.WeChatMsgItems[0].Msg = "Edited";
            first.Delete();
            first.RejectChanges();
            Assert.Equal("Hello from Alice", alice.WeChatMsgItems[0].Msg);
        }

        [Fact]
        public void UpdateItemStoresTheMessagesOfANewChat()
        {
            IosBackup backup = new IosBackup();
            string dir = "Documents/" + backup.AccountDir;
            // A chat id that has no Chat_ table in MM.sqlite.
            BaseWeChatChatRecord chat = new BaseWeChatChatRecord { chatid = "wxid_new", modifytime = DateTime.Now, strres = "session/data/new/1.session" };
            chat.msglist = new List<BaseWeChatMsgRecord> { new BaseWeChatMsgRecord { msg = "Stored", modifytime = DateTime.Now, type = 1 } };
            using (WeChatMessage messages = new WeChatMessage(backup.Place(dir + "/DB/MM.sqlite", false), backup.Place(dir + "/session/session.db", false),
                backup.Place(dir + "/DB/WCDB_Contact.sqlite", true), backup.AccountDir, false))
            {
                // The call is expected to report one stored chat, and the count and read-back then
                // find its one message.
                Assert.Equal(1, messages.UpdateItem(new BaseWeChatMessageThreadItem<BaseWeChatChatRecord>(chat)));
                Assert.Equal(1, messages.GetWeChatChatMsgCount("wxid_new"));
                Assert.Equal("Stored", messages.GetItems().Single(c => c.chatid == "wxid_new").msglist.Single().msg);
            }
        }

        [Fact]
        public void LoadDataWithoutAnAccountFileFails()
        {
            IosBackup backup = new IosBackup();
            // Without the account file, loading is expected to end as Failed with no exception in
            // Error.
            File.Delete(backup.Place("Documents/LocalInfo.lst", false));
            SyncCompletedEventArgs result;
            Load(backup, false, out result);

            Assert.Equal(SyncResult.Failed, result.Result);
            Assert.Null(result.Error);
        }

        [Fact]
        public void MessageTotalAfterDeletedLoadCountsLiveMessagesToo()
        {
            SyncCompletedEventArgs result;
            // With loadDeleted set, the thread count and the total of six still match the
            // live-only load.
            IWeChatManager wechat = Load(new IosBackup(), true, out result);

            Assert.Equal(SyncResult.Success, result.Result);
            Assert.Equal(2, wechat.Threads.Count);
            Assert.Equal(6, wechat.MsgTotalCount);
        }
    
        [Fact]
        public void DeletedDatabaseGivesOneChatPerUserNameIdTimedByItsNewestMessage()
        {
            string db = Path.Combine(TestFolder.Create(), "RecoverIosWeixin.db");
            long t = IosBackup.T0;
            // Usernameid 3 has no fts_username_id row, and Alice's t+90 row is live (isDelete 0).
            IosBackup.Exec(db,
                "CREATE TABLE fts_message_table(usernameid INTEGER, createtime INTEGER, message TEXT, isDelete INTEGER)",
                "CREATE TABLE fts_username_id(usernameid INTEGER, UsrName TEXT, isDelete INTEGER)",
                "INSERT INTO fts_username_id VALUES(1, 'wxid_alice', 0), (2, '999@chatroom', 0)",
                "INSERT INTO fts_message_table VALUES(1, " + (t + 50) + ", 'second', 1), (1, " + t + ", 'first', 1), (1, " + (t + 90) + ", 'live', 0)",
                "INSERT INTO fts_message_table VALUES(2, " + (t + 20) + ", 'wxid_bob:in the group', 1), (3, " + (t + 30) + ", 'no name', 1)");

            using (WeChatDeletedDB deleted = new WeChatDeletedDB(db))
            {
                IList<BaseWeChatChatRecord> chats = deleted.GetItems();

                // Chats come in usernameid order, and the unmapped id 3 is expected to be named
                // Unknown0.
                Assert.Equal(new[] { "wxid_alice", "999@chatroom", "Unknown0" }, chats.Select(c => c.chatid));
                // Only Alice's deleted rows are kept, sorted as first (t) and second (t+50). The
                // live t+90 row is left out, so modifytime is t+50.
                Assert.Equal(new[] { "first", "second" }, chats[0].msglist.Select(m => m.msg));
                Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(t + 50).LocalDateTime, chats[0].modifytime);
                Assert.True(chats[0].isdeleted);
                // The wxid_bob prefix is expected to be split off the group text into sender.
                Assert.Equal("in the group", chats[1].msglist[0].msg);
                Assert.Equal("wxid_bob", chats[1].msglist[0].sender);
                // Two deleted rows for Alice, one for the room and one for id 3 give 4.
                Assert.Equal(4, deleted.GetWeChatMsgTotalCount());
            }
        }
    }
}
