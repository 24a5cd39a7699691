/*
 * Provides static factory methods that open the database wrappers the loaders use, each
 * constructing a new wrapper for the given path or paths. The overloads without needCheckCreateDB
 * pass true.
 */
using System.Data.SQLite;

using ZALRELIN.AppData.Device.Base;

namespace ZALRELIN.AppData.IOS.WeChat
{
    internal static class WeChatUtils
    {
        public static IWeChatFtsMessage GetWeChatFtsMessageDB(string dbpath)
        {
            return new WeChatFtsMessage(dbpath);
        }

        public static IWeChatDeletedDB GetWeChatDeletedDB(string dbpath)
        {
            return new WeChatDeletedDB(dbpath);
        }

        public static IWeChatContacts GetWeChatContactDB(string dbpath)
        {
            return GetWeChatContactDB(dbpath, true);
        }

        public static IWeChatContacts GetWeChatContactDB(string dbpath, bool needCheckCreateDB)
        {
            return new WeChatContacts(dbpath, needCheckCreateDB);
        }

        /// <summary>
        /// This overload takes the contact path before the chat path and swaps them back into the
        /// order the five-argument overload expects.
        /// </summary>
        public static IWeChatMessage GetWeChatDB(string dbmsgPath, string contactdbpath, string dbchatPath, string accountdir)
        {
            return GetWeChatDB(dbmsgPath, dbchatPath, contactdbpath, accountdir, true);
        }

        public static IWeChatMessage GetWeChatDB(string dbmsgPath, string dbchatPath, string contactdbpath, string accountdir, bool needCheckCreateDB)
        {
            return new WeChatMessage(dbmsgPath, dbchatPath, contactdbpath, accountdir, needCheckCreateDB);
        }

        public static IWeChatMessage GetAndroidWechatDB(string dbPath)
        {
            return new AndroidWeChatMessage(dbPath);
        }

        public static IWeChatContacts GetAndroidWeChatContactDB(string dbpath)
        {
            return new AndroidWeChatContacts(dbpath);
        }

        /// <summary>
        /// The Android deleted-message wrapper also takes the current account, which is passed
        /// through unchanged.
        /// </summary>
        public static IWeChatMessage GetAndroidDeleteWechatDB(string currentAccount, string dbPath)
        {
            return new AndroidDeleteWeChatMessage(currentAccount, dbPath);
        }
    }
}
