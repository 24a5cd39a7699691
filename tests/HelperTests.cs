/*
 * Tests several helpers: SqliteHelper querying, transactions and row mapping, and WeChatFtsMessage
 * grouping of deleted rows. It also covers MIME and UTI lookups, the async task classes, the
 * Synchronizer command queue, hash and backup-file helpers, path helpers and the UTF-8 check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.Base;

namespace Security.Tests
{
    /// <summary>
    /// Its public field names match the person table's columns, which is how rows map onto objects.
    /// </summary>
    public class Person
    {
        public long id;
        public string name;
    }

    public class Aged
    {
        public long id;
        public string name;
        /// <summary>
        /// Nullable, so a NULL age column reads back as null.
        /// </summary>
        public int? age;
    }

    public class HelperTests
    {
        [Fact]
        public void SqliteHelperReadsTypedValuesRollsBackAndWritesDataItems()
        {
            string db = Path.Combine(TestFolder.Create(), "people.db");
            using (SqliteHelper helper = new SqliteHelper(db))
            {
                helper.ExecuteNonQuery("CREATE TABLE person(id INTEGER PRIMARY KEY, name TEXT)");
                // Parameters are bound by their @ names.
                helper.ExecuteNonQuery("INSERT INTO person VALUES(@id, @name)", new SQLiteParameter("@id", 1), new SQLiteParameter("@name", "Ann"));
                helper.ExecuteNonQuery("INSERT INTO person VALUES(2, 'Ben')");

                Assert.Equal(new List<int> { 1, 2 }, helper.ExecuteList<int>("SELECT id FROM person ORDER BY id"));
                Assert.Equal(new List<string> { "Ann", "Ben" }, helper.ExecuteList<string>("SELECT name FROM person ORDER BY id"));
                // ExecuteDataItem maps the first matching row onto a new Person.
                Assert.Equal("Ben", helper.ExecuteDataItem<Person>("SELECT * FROM person WHERE id = @id", new SQLiteParameter("@id", 2)).name);
                Assert.Equal(new[] { 1L, 2L }, helper.ExecuteDataList<Person>("SELECT * FROM person ORDER BY id").Select(p => p.id));
                Assert.Equal(2, helper.ExecuteIntScalar("SELECT count(*) FROM person"));

                // The second statement fails on a missing table, so the call returns false and the
                // first insert is rolled back. That is why the count stays 2.
                Assert.False(helper.ExecuteTransaction(new[] { "INSERT INTO person VALUES(3, 'Cy')", "INSERT INTO missing VALUES(1)" }));
                Assert.Equal(2, helper.ExecuteIntScalar("SELECT count(*) FROM person"));

                // Added inserts the item. Modified takes the old and new item and rewrites row 3's
                // name. Deleted removes the row with a null new item. Each call reports one
                // affected row.
                Assert.Equal(1, helper.UpdateTableByDataItem("person", DataItemState.Added, new Person { id = 3, name = "Cy" }));
                Assert.Equal(1, helper.UpdateTableByDataItem("person", DataItemState.Modified, new Person { id = 3, name = "Cy" }, new Person { id = 3, name = "Cyd" }));
                Assert.Equal("Cyd", helper.ExecuteDataItem<Person>("SELECT * FROM person WHERE id = 3").name);
                Assert.Equal(1, helper.UpdateTableByDataItem("person", DataItemState.Deleted, new Person { id = 3, name = "Cyd" }, null));
                Assert.Equal(new List<int> { 1, 2 }, helper.ExecuteList<int>("SELECT id FROM person ORDER BY id"));
                // A syntax error comes through as an SQLiteException.
                Assert.ThrowsAny<SQLiteException>(() => helper.ExecuteQuery("SELEC id FROM person"));

                helper.ExecuteNonQuery("CREATE TABLE aged(id INTEGER PRIMARY KEY, name TEXT, age INTEGER)");
                // The second Aged has a null name and age, which are stored as NULL.
                Assert.Equal(2, helper.UpdateDataList("aged", new List<Aged> { new Aged { id = 1, name = "Ann", age = 30 }, new Aged { id = 2 } }));
                Assert.Equal(30, helper.ExecuteDataItem<Aged>("SELECT * FROM aged WHERE id = 1").age);
                Assert.Null(helper.ExecuteDataItem<Aged>("SELECT * FROM aged WHERE id = 2").age);
            }
        }

        [Fact]
        public void FtsMessageGroupsDeletedRowsOfEveryContentTableByUserNameId()
        {
            string db = Path.Combine(TestFolder.Create(), "fts_message.db");
            long t = 1700000000;
            // fts_username_id maps numeric ids to user names. The content tables are numbered 0
            // and 1, and only isdeleted=1 rows are expected back.
            IosBackup.Exec(db,
                "CREATE TABLE fts_username_id(usernameid INTEGER, UsrName TEXT, isdeleted INTEGER)",
                "INSERT INTO fts_username_id VALUES(1, 'wxid_alice', 0), (2, 'wxid_bob', 0)",
                "CREATE TABLE fts_message_table_0_content(c0usernameid INTEGER, c1createtime INTEGER, c2message TEXT, isdeleted INTEGER)",
                "CREATE TABLE fts_message_table_1_content(c0usernameid INTEGER, c1createtime INTEGER, c2message TEXT, isdeleted INTEGER)",
                "INSERT INTO fts_message_table_0_content VALUES(1, " + t + ", 'a1', 1), (1, " + (t + 5) + ", 'kept', 0), (2, " + (t + 9) + ", 'b1', 1)",
                "INSERT INTO fts_message_table_1_content VALUES(1, " + (t + 20) + ", 'a2', 1)");

            using (WeChatFtsMessage fts = new WeChatFtsMessage(db))
            {
                IList<BaseWeChatChatRecord> chats = fts.GetItems();

                Assert.Equal(new[] { "wxid_alice", "wxid_bob" }, chats.Select(c => c.chatid));
                Assert.Equal(new[] { "a1", "a2" }, chats[0].msglist.Select(m => m.msg));
                Assert.Equal("wxid_alice", chats[0].msglist[0].sender);
                // The chat's time is its latest deleted message, t+20; stored Unix seconds come
                // back as local time.
                Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(t + 20).LocalDateTime, chats[0].modifytime);
                Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(t).LocalDateTime, chats[0].msglist[0].modifytime);
                // 3 equals the number of isdeleted=1 rows; the kept row is not counted.
                Assert.Equal(3, fts.GetWeChatMsgTotalCount());
            }
        }

        [Fact]
        public void MimeTypesMapExtensionsMediaTypesAndTypeIdentifiersBothWays()
        {
            // The lookup ignores case and a leading dot, and an unknown extension gives null.
            Assert.Equal("image/jpeg", MimeTypes.MimeTypeByExtension(".JPG"));
            Assert.Equal("jpg", MimeTypes.ExtensionByMimeType(MimeTypes.MimeTypeByExtension("jpg")));
            Assert.Null(MimeTypes.MimeTypeByExtension("nosuchext"));
            Assert.Equal("public.jpeg", MimeTypes.UTIByMimeType("image/jpeg"));
            Assert.Equal("image/jpeg", MimeTypes.FromUTIType("public.jpeg"));
            Assert.Equal("public.plain-text", MimeTypes.UTIByMimeType(MimeTypes.PlainText));
            Assert.Equal(MimeTypes.PlainText, MimeTypes.FromUTIType(MimeTypes.UTIByMimeType(MimeTypes.PlainText)));
            Assert.Equal("audio/m4b", MimeTypes.FromUTIType("com.apple.protected-mpeg-4-audio"));
            Assert.Equal("ico", MimeTypes.ExtensionByMimeType(MimeTypes.FromUTIType("com.microsoft.ico")));
        }

        [Fact]
        public void MultiPartTaskWaitsForItsLastPart()
        {
            // With TotalTasks 2, one FireComplete call is not enough to complete the task or set
            // its wait handle.
            AsyncExecuteNewTask task = new AsyncExecuteNewTask(null);
            task.TotalTasks = 2;
            task.SyncResult = SyncResult.Success;

            task.FireComplete();
            Assert.False(task.IsCompleted);
            Assert.False(task.AsyncWaitHandle.WaitOne(50));

            // The second call comes from another thread after 100 ms and releases WaitDone, which
            // returns true because SyncResult is Success.
            new Thread(() => { Thread.Sleep(100); task.FireComplete(); }).Start();
            Assert.True(task.WaitDone());
            Assert.True(task.IsCompleted);
        }

        [Fact]
        public void AsyncTaskReportsProgressCompletionAndCancellation()
        {
            List<int> progress = new List<int>();
            SyncCompletedEventArgs done = null;
            // The work returns true only for the state "work". The progress list shows 0 at start,
            // the work's 40, and 100 at the end.
            AsyncTask task = new AsyncTask((t, s) => { t.OnProgress(40); return (string)s == "work"; }, "work", (s, e) => done = e, null);
            task.ProgressChanged += (s, e) => progress.Add(e.ProgressPercentage);

            Assert.True(task.Start());
            Assert.True(task.WaitDone());
            Assert.Equal(SyncResult.Success, done.Result);
            Assert.Equal(new[] { 0, 40, 100 }, progress);

            ManualResetEvent started = new ManualResetEvent(false);
            ManualResetEvent gate = new ManualResetEvent(false);
            ManualResetEvent finished = new ManualResetEvent(false);
            SyncCompletedEventArgs cancelled = null;
            // The work blocks on gate, so Cancel lands while it runs. WaitDone then returns false
            // at once. The callback still runs once the gate opens, reporting Cancelled even
            // though the work returned true.
            AsyncTask slow = new AsyncTask((t, s) => { started.Set(); gate.WaitOne(); return true; }, null, (s, e) => { cancelled = e; finished.Set(); }, null);
            slow.Start();
            Assert.True(started.WaitOne(5000));
            slow.Cancel();
            Assert.False(slow.WaitDone());
            gate.Set();
            Assert.True(finished.WaitOne(5000));
            Assert.True(cancelled.Cancelled);
            Assert.False(slow.IsSuccessCompleted);
            Assert.Equal(SyncResult.Cancelled, slow.SyncResult);
        }

        /// <summary>
        /// OnExecute throws. Execute turns this into a completed task with SyncResult Failed and
        /// the exception message as ErrorText, and WaitDone returns false.
        /// </summary>
        private class Failing : AsyncExecuteTask
        {
            public Failing() : base(null) { }

            protected override void OnExecute()
            {
                throw new InvalidOperationException("broken");
            }
        }

        [Fact]
        public void ExecuteTaskThatThrowsCompletesAsFailed()
        {
            Failing task = new Failing();
            task.Execute();

            Assert.True(task.IsCompleted);
            Assert.False(task.WaitDone(5000));
            Assert.Equal(SyncResult.Failed, task.SyncResult);
            Assert.Equal("broken", task.ErrorText);
        }

        /// <summary>
        /// Logs its name, " invoke" if the owner reports InvokeRequired, and the running thread's
        /// name; a null name makes it throw.
        /// </summary>
        private class Record : ICommand
        {
            private readonly List<string> log;
            private readonly string name;
            private readonly Synchronizer owner;

            public Record(List<string> log, string name, Synchronizer owner)
            {
                this.log = log;
                this.name = name;
                this.owner = owner;
            }

            public void Execute()
            {
                if (name == null)
                {
                    throw new InvalidOperationException("failing command");
                }
                log.Add(name + (owner.InvokeRequired ? " invoke" : "") + "@" + Thread.CurrentThread.Name);
            }
        }

        [Fact]
        public void SynchronizerRunsQueuedCommandsInOrderOnItsWorker()
        {
            // Runs once with a dedicated worker thread and once with pool mode.
            foreach (bool pool in new[] { false, true })
            {
                List<string> log = new List<string>();
                ManualResetEvent empty = new ManualResetEvent(false);
                using (Synchronizer synchronizer = new Synchronizer(ApartmentState.MTA, pool, null))
                {
                    // On the test thread, InvokeRequired is true.
                    Assert.True(synchronizer.InvokeRequired);
                    // QueueEmpty may fire more than once, so the event is set only once all three
                    // names are logged.
                    synchronizer.QueueEmpty += (s, e) => { if (log.Count == 3) empty.Set(); };
                    synchronizer.BeginInvoke(new Record(log, "a", synchronizer));
                    // This command throws, yet b and c still run afterwards, in queue order.
                    synchronizer.BeginInvoke(new Record(log, null, synchronizer));
                    synchronizer.BeginInvoke(new Record(log, "b", synchronizer));
                    synchronizer.BeginInvoke(new Record(log, "c", synchronizer));
                    // Commands queued before Start wait and then run once it is called.
                    synchronizer.Start();
                    Assert.True(empty.WaitOne(5000));
                }
                // Splitting at '@' leaves "a", not "a invoke", so InvokeRequired is false on the
                // worker.
                Assert.Equal(new[] { "a", "b", "c" }, log.Select(l => l.Split('@')[0]));
                if (!pool)
                {
                    // The dedicated worker runs on a thread named "Synchronizer Worker Thread".
                    Assert.Equal("c@Synchronizer Worker Thread", log[2]);
                }
            }
        }

        [Fact]
        public void HashesAndBackupFileNamesMatchKnownValues()
        {
            // The last argument chooses the hex case: false gives lowercase and true gives
            // uppercase.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", HashHelper.ComputeMD5("abc", System.Text.Encoding.UTF8, false));
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", HashHelper.ComputeSHA1("abc", System.Text.Encoding.UTF8, true));
            // The backup file name is 40 hex characters, the length of a SHA-1 digest, and equals
            // GetHashFileName for the same domain and path.
            Assert.Equal("4cdbfaba117c3a12ae120d4cb37b969f50299c56", BackupHelper.GetBackupFileName("AppDomain-com.tencent.xin", "Documents/LocalInfo.lst"));
            Assert.Equal(HashHelper.GetHashFileName("AppDomain-com.tencent.xin", "Documents/LocalInfo.lst"), BackupHelper.GetBackupFileName("AppDomain-com.tencent.xin", "Documents/LocalInfo.lst"));

            string root = TestFolder.Create();
            File.WriteAllText(Path.Combine(root, "ab12"), "");
            Directory.CreateDirectory(Path.Combine(root, "cd"));
            File.WriteAllText(Path.Combine(root, "cd", "cd34"), "");
            // GetLocalPath finds the file either directly under root or in a subfolder named by
            // its first two characters. A file in neither place gives an empty string.
            Assert.Equal(Path.Combine(root, "ab12"), BackupHelper.GetLocalPath(root, "ab12"));
            Assert.Equal(Path.Combine(root, "cd", "cd34"), BackupHelper.GetLocalPath(root, "cd34"));
            Assert.Equal(string.Empty, BackupHelper.GetLocalPath(root, "ef56"));
            // FindIndex returns where the pattern starts; a pattern cut off at the array's end
            // gives -1.
            Assert.Equal(3, BackupHelper.FindIndex(new byte[] { 1, 2, 3, 4, 5 }, new byte[] { 4, 5 }, 0));
            Assert.Equal(-1, BackupHelper.FindIndex(new byte[] { 1, 2, 3 }, new byte[] { 3, 4 }, 0));
        }

        [Fact]
        public void DevicePathsSplitAndCombineWithSlashes()
        {
            Assert.Equal("Documents/abc/Img/3.pic", UnixPath.Combine("Documents", "abc", "Img", "3.pic"));
            Assert.Equal("3.pic", UnixPath.GetFileName("Documents/abc/Img/3.pic"));
            Assert.Equal("pic", UnixPath.GetExtensionWithoutDot("Documents/abc/Img/3.pic"));
            Assert.Equal("Documents/abc/Img", UnixPath.GetDirectoryName("Documents/abc/Img/3.pic"));
            Assert.Equal(Path.Combine("root", "ab", "ab12"), PathUtils.Combine("root", "ab", "ab12"));
            // A trailing slash does not stop two paths from comparing equal.
            Assert.True(PathUtils.PathEqual("/tmp/a/", "/tmp/a"));
            Assert.Equal(new[] { 0, 1, 2 }, new HashSet<int> { 1, 2 }.ToArray(1));
        }

        [Fact]
        public void Utf8CheckAcceptsFourByteCharacters()
        {
            // The emoji is a 4-byte UTF-8 sequence; cutting it to 3 bytes makes the check fail.
            Assert.True(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("Hi 😀")).IsUTF8Encoding());
            Assert.False(new MemoryStream(new byte[] { 0x48, 0xF0, 0x9F, 0x98 }).IsUTF8Encoding());
        }
    }
}
