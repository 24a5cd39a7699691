/*
 * Builds a throwaway iOS backup of one WeChat account for the loader tests. The constructor makes
 * a fresh folder. Place turns each device path into its hashed backup file name, and Exec creates
 * and fills each SQLite database from SQL text built by the Friend, Session, ChatTable and Message
 * helpers. The MD5 of a user name keys the account folder, chat tables, session paths and image
 * folders, so tests recompute the same names to find files.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Security.Tests
{
    /// <summary>
    /// Builds a small iOS backup folder: files named by the SHA-1 of "domain-path", some in the
    /// root and some in the two-character subfolder, holding one account's WeChat databases.
    /// </summary>
    internal class IosBackup
    {
        /// <summary>
        /// Owner's MD5 names the account folder. The other ids are chat partners, and the load test
        /// expects Room back as a room thread.
        /// </summary>
        public const string Owner = "wxid_owner01";
        public const string Alice = "wxid_alice";
        public const string Bob = "wxid_bob";
        public const string Room = "12345@chatroom";
        /// <summary>
        /// The load test expects length, hdlength and aeskey back from this text; Message doubles
        /// any quote when inserting it.
        /// </summary>
        public const string ImageXml = "<msg><img length=\"2048\" hdlength=\"8192\" aeskey=\"a1b2c3\" cdnthumbwidth=\"120\" /></msg>";
        /// <summary>
        /// Base Unix time in seconds. Each session and message time is an offset from it, so
        /// ordering checks can compare offsets.
        /// </summary>
        public static readonly long T0 = 1700000000;

        public readonly string Folder;
        public readonly string AccountDir;

        public IosBackup()
        {
            Folder = TestFolder.Create();
            // Lowercase 32-character hex MD5 of the owner id; every per-account path sits under
            // Documents/ followed by it.
            AccountDir = Md5(Owner);
            // Copied from shipped test data. The load tests read the owner's phone number and name
            // from it, and expect loading to fail without it.
            File.Copy(Path.Combine(TestFolder.DataPath, "LocalInfo.lst"), Place("Documents/LocalInfo.lst", false));

            // Only the contact database and image go in the two-character subfolder, so both
            // layouts are exercised. Bob and the room lack the 0x1a field, and the type 4 stranger
            // row is expected absent from contacts.
            Exec(Place("Documents/" + AccountDir + "/DB/WCDB_Contact.sqlite", true),
                "CREATE TABLE Friend(userName TEXT, type INTEGER, certificationFlag INTEGER, imgStatus INTEGER, encodeUserName TEXT, dbContactLocal BLOB, dbContactOther BLOB, dbContactRemark BLOB, dbContactHeadImage BLOB, dbContactProfile BLOB, dbContactSocial BLOB, dbContactChatRoom BLOB, dbContactBrand BLOB, extFlag INTEGER)",
                Friend(Alice, 3, Remark(0x0a, "Alice Zhang", 0x12, "alice_wx", 0x1a, "Ali")),
                Friend(Bob, 3, Remark(0x0a, "Bob")),
                Friend(Room, 2, Remark(0x0a, "Project Group", 0x12, Room)),
                Friend("wxid_stranger", 4, Remark(0x0a, "Not a contact")));

            // The weixin row has no Chat_ table, and the load tests expect only two threads.
            Exec(Place("Documents/" + AccountDir + "/session/session.db", false),
                "CREATE TABLE SessionAbstract(UsrName TEXT, CreateTime INTEGER, unreadcount INTEGER, ConStrRes1 TEXT, ConStrRes2 BLOB, ConIntRes1 INTEGER, ConIntRes2 INTEGER)",
                Session(Alice, T0 + 60), Session(Room, T0 + 200), Session("weixin", T0 + 300));

            // Alice's rows go in out of time order (T0, T0+60, T0+30) and are expected back as T0,
            // T0+30, T0+60. Group rows carry a sender prefix before the colon. Des 0 rows are
            // expected back with no sender.
            Exec(Place("Documents/" + AccountDir + "/DB/MM.sqlite", false),
                ChatTable(Alice), ChatTable(Room),
                Message(Alice, 1, T0, "Hello from Alice", 1, 1),
                Message(Alice, 3, T0 + 60, ImageXml, 3, 1),
                Message(Alice, 2, T0 + 30, "Hello back", 1, 0),
                Message(Room, 1, T0 + 100, Alice + ":Hello group", 1, 1),
                Message(Room, 2, T0 + 150, Bob + ":Hi all", 1, 1),
                Message(Room, 3, T0 + 200, "My reply", 1, 0));

            // The path is built from Img, the partner's MD5 and the image message's local id 3;
            // the load test expects exactly this path as the attachment.
            File.WriteAllBytes(Place("Documents/" + AccountDir + "/Img/" + Md5(Alice) + "/3.pic", true), new byte[] { 0xFF, 0xD8, 0xFF });

            // Maps id 1 to Alice and holds a copy of her first message; the expected total of six
            // shows this row is not counted.
            Exec(Place("Documents/" + AccountDir + "/fts/fts_message.db", false),
                "CREATE TABLE fts_username_id(usernameid INTEGER, UsrName TEXT)",
                "INSERT INTO fts_username_id VALUES(1, '" + Alice + "')",
                "CREATE TABLE fts_message_table_0_content(docid INTEGER PRIMARY KEY, c0usernameid INTEGER, c1createtime INTEGER, c2message TEXT)",
                "INSERT INTO fts_message_table_0_content VALUES(1, 1, " + T0 + ", 'Hello from Alice')");
        }

        /// <summary>
        /// The local path of a device file, in the root or in the subfolder named by the hash's
        /// first two characters.
        /// </summary>
        public string Place(string devicePath, bool subfolder)
        {
            // SHA-1 hex of the app domain prefix plus the device path, so a device path always
            // maps to the same name.
            string name = Sha1("AppDomain-com.tencent.xin-" + devicePath);
            // With subfolder set, the name's first two hex characters pick the folder, e.g. a name
            // starting ab goes to Folder/ab.
            string dir = subfolder ? Path.Combine(Folder, name.Substring(0, 2)) : Folder;
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        public static void Exec(string dbPath, params string[] statements)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbPath))
            {
                connection.Open();
                // Statements run in the given order, so a CREATE must precede the INSERTs into its
                // table.
                foreach (string sql in statements)
                {
                    using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                        command.ExecuteNonQuery();
                }
            }
        }

        public static string Md5(string text)
        {
            return Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        public static string Sha1(string text)
        {
            return Hex(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        private static string Hex(byte[] hash)
        {
            // BitConverter gives pairs like A1-B2; removing dashes and lowering the case gives
            // a1b2.
            return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// A remark blob: tag byte, length byte, UTF-8 text, for each pair.
        /// </summary>
        private static string Remark(params object[] fields)
        {
            // Fields alternate tag then text. The length is a single byte, so each text must stay
            // under 256 UTF-8 bytes.
            List<byte> blob = new List<byte>();
            for (int i = 0; i < fields.Length; i += 2)
            {
                byte[] text = Encoding.UTF8.GetBytes((string)fields[i + 1]);
                blob.Add(Convert.ToByte(fields[i]));
                blob.Add((byte)text.Length);
                blob.AddRange(text);
            }
            // A SQLite hex blob literal, e.g. (0x0a, "Bob") gives X'0A03426F62', for Friend to
            // splice into its INSERT.
            return "X'" + BitConverter.ToString(blob.ToArray()).Replace("-", "") + "'";
        }

        private static string Friend(string userName, int type, string remark)
        {
            return string.Format("INSERT INTO Friend VALUES('{0}', {1}, 0, 0, '', NULL, NULL, {2}, NULL, NULL, NULL, NULL, NULL, 0)", userName, type, remark);
        }

        private static string Session(string userName, long time)
        {
            // Each session points at a session path under the MD5 of its user name.
            return string.Format("INSERT INTO SessionAbstract VALUES('{0}', {1}, 0, 'session/data/{2}/1.session', NULL, 0, 0)", userName, time, Md5(userName));
        }

        private static string ChatTable(string chatId)
        {
            // The table name is Chat_ plus the MD5 of the chat id, the same name Message inserts
            // into.
            return "CREATE TABLE Chat_" + Md5(chatId) + "(TableVer INTEGER DEFAULT 1, MesLocalID INTEGER PRIMARY KEY, MesSvrID INTEGER DEFAULT 0, CreateTime INTEGER DEFAULT 0, Message TEXT, Status INTEGER DEFAULT 0, ImgStatus INTEGER DEFAULT 0, Type INTEGER, Des INTEGER)";
        }

        private static string Message(string chatId, int localId, long time, string text, int type, int des)
        {
            // MesSvrID is 1000 plus the local id, so local id 3 gives 1003. Doubled quotes keep
            // the text a valid SQL literal.
            return string.Format("INSERT INTO Chat_{0}(MesLocalID, MesSvrID, CreateTime, Message, Type, Des) VALUES({1}, {2}, {3}, '{4}', {5}, {6})",
                Md5(chatId), localId, 1000 + localId, time, text.Replace("'", "''"), type, des);
        }
    }
}
