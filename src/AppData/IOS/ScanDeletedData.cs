/*
 * Recovers deleted records from one database file. It copies the file into a scan input folder
 * beside it and runs a native recovery library, which writes its results to a sibling output
 * folder. CreateWeChatMsgDeletedDB uses the IosWeixinRecover library. CreateDeletedDB runs the
 * WSDBRecovery engine in three calls: set the log folder, load the configuration database, then
 * scan. Both rely on GetScanDeletedDBDir for the folders and on GetDeletedDBName for the fixed
 * file name. Both return the recovered database's path, or an empty string when any step fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ZALRELIN.AppData.Device;

namespace ZALRELIN.AppData.IOS
{
    public class ScanDeletedData
    {
        /// <summary>
        /// 待扫描数据类型枚举
        /// </summary>
        public enum SCANTYPE : int
        {
            /// <summary>
            /// The numeric values are passed unchanged to the native scanner, so renumbering them
            /// changes what the scanner receives.
            /// </summary>
            SCANTYPE_INVALID = -1,
            //////////////////////ANDROID//////////////////////////////////////
            SCANTYPE_CONTACT = 0,//安卓通信录
            SCANTYPE_SMS = 1,//安卓短信
            SCANTYPE_WHATSAPP = 2,//安卓WhatsApp
            SCANTYPE_CALLHISTORY = 3,//安卓通话记录
            SCANTYPE_CALENDAR = 4,//安卓日历

            //////////////////////IOS8及以前的//////////////////////////////////////
            SCANTYPE_IOS8_HISTORY = 5,//IOS8及以前的历史记录，包括搜索和浏览记录
            SCANTYPE_IOS_CALLHISTORY = 6,//IOS6及以前的通话记录
            SCANTYPE_IOS8_CALLHISTORY = 7,//IOS8 的通话记录

            //////////////////////IOS及以后的//////////////////////////////////////
            SCANTYPE_IOS_ADDRESSBOOK = 8,//IOS9及以后的通讯录(数据库格式发生变化，再分多个类别)
            SCANTYPE_IOS_SMS = 9,//IOS8及以后的短信   (要提权限，并使用实体机,由专门团队负责扫描)
            SCANTYPE_IOS_WHATSAPP = 10,//IOS9及以后的WhatsApp

            SCANTYPE_IOS_NOTES = 11,//IOS9及以后的Notes
            SCANTYPE_IOS_CALENDAR = 12,//IOS9及以后的Calendar
            SCANTYPE_IOS_BOOKMARKS = 13,//IOS9及以后的BookMarks
            SCANTYPE_IOS_VOICEMAIL = 14,//IOS9及以后的VoiceMail
            SCANTYPE_IOS_ORCA2 = 15, //Origami其他软件，待分析
            SCANTYPE_IOS_VIBER = 16, //Origami其他软件，待分析
            SCANTYPE_IOS_KIK = 17,  //Origami其他软件，待分析

            SCANTYPE_IOS_WEIXINFRIEND = 18, //IOS微信好友数据库
            SCANTYPE_IOS_WEIXINCHAT = 19, //IOS微信聊天数据库
            SCANTYPE_IOS_WEIXINANDROIDCHAT = 20, //Ios备份目录中的安卓微信聊天数据库

            //////////////////////总类型个数//////////////////////////////////////
            SCANTYPE_NUM
        }

        /// <summary>
        /// 系统类型
        /// </summary>
        public enum SYSYTEMTYPE : int
        {
            SYSTEM_ANDROID = 0,
            SYSTEM_IOS = 1,

            /// <summary>
            /// Counts the systems above (2) rather than naming one.
            /// </summary>
            SYSTEM_NUM
        }


        #region  初始化扫描功能日志目录，可选
        /// <summary>
        /// 初始化扫描功能日志目录，可选
        /// </summary>
        /// <param name="logdir">日志目录 "安卓恢复删除数据解析引擎"工程的 Debug/Release  模式相关的文件标签（安卓恢复删除数据解析的所有DLL :RecoverData.dll等）要求含Log目录，存放日志文件
        ///                      [注：如果参数为".", 则生成 /Log/xx.dll.log; 如果为"c:", 则生成 /c:/Log/xx.dll.log, 如果为"c:\\abc",则生成/c:\\abc\\Log/xx.dll.log]</param>
        ///                      [注：日志功能缺省就开启的，生成与RecoverData.dll同目录的Log发日志]</param>
        [DllImport("WSDBRecovery.dll", ExactSpelling = true)]
        public static extern void WSDBRecoveryInitLog([MarshalAs(UnmanagedType.BStr)]string logdir);
        #endregion

        #region  初始化配置数据库
        /// <summary>
        /// 初始化配置数据库
        /// </summary>
        /// <param name="configdbpath">配置数据库路径 "安卓恢复删除数据解析引擎"工程相关的default标签（配置库）要求是WSConfigerDB.db放在RecoverData.dll的同目录</param>
        /// <returns>成功返回0，失败返回错误编码（并且清空配置库实例的相关结构信息）</returns>
        [DllImport("WSDBRecovery.dll", ExactSpelling = true)]
        public static extern int WSDBRecoveryInit([MarshalAs(UnmanagedType.BStr)]string configdbpath);
        #endregion

        #region  普通扫描数据库文件中的删除数据
        /// <summary>
        /// 按指定扫描所有类型的入口函数
        /// </summary>
        /// <param name="indir">输入待扫描数据的路径(即IVaildUserDataItem接口类型的m_outputdir成员变量)</param>
        /// <param name="outdir">输出的路径</param>
        /// <param name="scantype">指定的扫描类型</param>
        /// <param name="veryTable">
        /// 為true時檢測sqlite文件中可能達到的表大小。若可能達到的表大小小于(50 * 1024) 那麼忽略所有的單表檢測，
        /// 若可能達到的表大小超大(50 * 1024) 那麼將内部遞歸修改爲可能的最大表大小，然後從此表大小開始檢測
        /// 比如當前配置文件中的表大小爲50*1024，一個sqlite數據庫文件中可能達到的表大小爲43008，那麼忽略此次檢測
        /// 若一個sqlite中可能達到的表大小爲53248，那麼從此表大小開始檢測
        /// </param>
        /// <param name="unknown">未知是啥参数，可能是用于进度回调的结构指针</param>
        /// <returns>0:表示成功，非0:表示失败</returns>
        [DllImport("WSDBRecovery.dll", ExactSpelling = true)]
        public static extern int WSDBNormalScan_v2(
            string indir,
            string outdir, SYSYTEMTYPE systype, SCANTYPE scantype, IntPtr unknown);
        #endregion



        /// <summary>
        /// 创建ios微信聊天记录的恢复库
        /// 为传入的微信库路径创建一个恢复库，并返回恢复库的路径
        /// </summary>
        public static string CreateWeChatMsgDeletedDB(string srcdbpath)
        {

            // An empty string is the failure result, and it changes only after the native call
            // returns 0.
            string deletedpath = string.Empty;
            if (File.Exists(srcdbpath))
            {
                string inputdir, outputdir;
                // Creates ScanDB\Input and ScanDB\Output next to the source file if they are
                // missing.
                GetScanDeletedDBDir(srcdbpath, out inputdir, out outputdir);
                // The folders are empty strings only if the source file vanished between the two
                // existence checks.
                if (Directory.Exists(inputdir) && Directory.Exists(outputdir))
                {
                    // Resolves to fts_message.db for this scan type.
                    string dbname = GetDeletedDBName(SCANTYPE.SCANTYPE_IOS_WEIXINCHAT);
                    if (!string.IsNullOrEmpty(dbname))
                    {
                        //拷贝微信聊天数据库文件到规定好的扫描输入目录中
                        string srcdbfile = Path.Combine(inputdir, dbname);
                        // Overwrites any earlier copy, so repeated scans of databases in the same
                        // folder reuse the one input file name.
                        File.Copy(srcdbpath, srcdbfile, true);

                        // The native scanner writes its log here, in the shared temporary folder.
                        string scanlog = Path.Combine(IOSConfig.LocalTempPath, "ScanWeChatDeleted.log");

                        //我们目前一次只处理一个数据库文件，但是InputDir中存放很多个相关数据库,但是只处理文件名符合要求的同时为数据库文件
                        int ret = IosWeixinRevocer1(inputdir, outputdir, scanlog);
                        // Zero means success, and the code is logged whatever its value.
                        Trace.WriteLine("Scan deleted result is: " + ret);
                        if (ret == 0)
                        {
                            // This library writes a fixed output name, not the input file name
                            // that CreateDeletedDB returns.
                            deletedpath = Path.Combine(outputdir, "RecoverIosWeixin.db");
                        }
                    }
                }
            }
            return deletedpath;
        }


        /// <summary>
        /// ExactSpelling makes the runtime look up this exact export name, and each string is
        /// passed as a BSTR.
        /// </summary>
        [DllImport("IosWeixinRecover.dll", ExactSpelling = true)]
        public static extern int IosWeixinRevocer1([MarshalAs(UnmanagedType.BStr)]string infolder,
                                                   [MarshalAs(UnmanagedType.BStr)]string outfolder,
                                                   [MarshalAs(UnmanagedType.BStr)]string logfile);

        /// <summary>
        /// Works like CreateWeChatMsgDeletedDB but through the WSDBRecovery engine, for any scan
        /// type that GetDeletedDBName maps. Other types return an empty string before anything is
        /// copied.
        /// </summary>
        public static string CreateDeletedDB(string srcdbpath, SCANTYPE scantype)
        {
            string deletedpath = string.Empty;
            if (File.Exists(srcdbpath))
            {
                string inputdir, outputdir;
                GetScanDeletedDBDir(srcdbpath, out inputdir, out outputdir);
                if (Directory.Exists(inputdir) && Directory.Exists(outputdir))
                {
                    string dbname = GetDeletedDBName(scantype);
                    if (!string.IsNullOrEmpty(dbname))
                    {
                        //拷贝微信聊天数据库文件到规定好的扫描输入目录中
                        string srcdbfile = Path.Combine(inputdir, dbname);
                        // The scanner works on this copy in the input folder, so the source
                        // database is not among its inputs.
                        File.Copy(srcdbpath, srcdbfile, true);

                        //设置日志写入路径
                        WSDBRecoveryInitLog(IOSConfig.LocalTempPath);

                        // The configuration database is expected beside the running executable. A
                        // nonzero result from the init call below stops the scan.
                        string ConfigDB = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "WSConfigerDB.db");
                        Trace.WriteLine("Scan Delected ConfigDB path is: " 
                            + ConfigDB);
                        
                        //初始化引擎，加载配置库
                         int ret = WSDBRecoveryInit(ConfigDB);
                        // The engine is initialized again on every call, just before each scan.
                        if (ret == 0)
                        {

                            //调用引擎扫描数据库文件中指定类型数据
                            ret = WSDBNormalScan_v2(inputdir, outputdir, SYSYTEMTYPE.SYSTEM_IOS, scantype, IntPtr.Zero);

                            //我们目前一次只处理一个数据库文件，但是InputDir中存放很多个相关数据库,但是只处理文件名符合要求的同时为数据库文件
                            if (ret == 0)
                            {
                                // The result is taken to be the same file name in the output
                                // folder as in the input folder.
                                deletedpath = Path.Combine(outputdir, dbname);
                            }
                            Trace.WriteLine("Scan deleted result is: " + ret);
                        }
                        else
                        {
                            // A failed init returns an empty path without scanning.
                            Trace.WriteLine("Scan init configdb failed: " + ret);
                        }
                    }
                }
            }
            return deletedpath;
        }

        /// <summary>
        /// Maps only the two iOS WeChat scan types to file names. Every other type gives an empty
        /// string, which makes both Create methods return without scanning.
        /// </summary>
        private static string GetDeletedDBName(SCANTYPE scantype)
        {
            string dbname = string.Empty;
            if (scantype == SCANTYPE.SCANTYPE_IOS_WEIXINFRIEND)
            {
                dbname = "WCDB_Contact.sqlite";
            }
            else if (scantype == SCANTYPE.SCANTYPE_IOS_WEIXINCHAT)
            {
                dbname = "fts_message.db";
            }
            return dbname;
        }

        /// <summary>
        /// Both out values stay empty when the source file does not exist. Otherwise the two
        /// folders are created if needed, and every database in the same folder shares them.
        /// </summary>
        private static void GetScanDeletedDBDir(string srcdbpath, out string inputdir, out string outputdir)
        {
            inputdir = string.Empty;
            outputdir = string.Empty;

            if (File.Exists(srcdbpath))
            {
                string dir = Path.GetDirectoryName(srcdbpath);
                // Example: C:\b\MM.sqlite gives the input folder C:\b\ScanDB\Input and the output
                // folder C:\b\ScanDB\Output.
                inputdir = Path.Combine(dir, @"ScanDB\Input");
                outputdir = Path.Combine(dir, @"ScanDB\Output");

                if (!Directory.Exists(inputdir))
                {
                    Directory.CreateDirectory(inputdir);
                }
                if (!Directory.Exists(outputdir))
                {
                    Directory.CreateDirectory(outputdir);
                }
            }

        }
    }
}
