/*
 * Holds fixed settings for device data access: buffer sizes, paths of databases and folders on the
 * device, and composite-format SQL and XML templates for editing address book rows. The static
 * constructor fills the path fields and creates a local temp folder before any static field is
 * first read. The const buffer sizes are compiled into callers, so reading them does not trigger
 * it. Templates are filled with string.Format, and their placeholders are not always numbered in
 * column order.
 */
using System.IO;

namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 存储路径的静态配置类
    /// </summary>
    public static class IOSConfig
    {
        /// <summary>
        /// 512 KiB, which is 524288 bytes.
        /// </summary>
        public const int DefaultReadBufferSize = 512 * 1024;

        /// <summary>
        /// 1 MiB, which is 1048576 bytes. MaxWriteBufferSize below is five times this.
        /// </summary>
        public const int DefaultWriteBufferSize = 1024 * 1024;

        public const int BufferInterval = 20;

        /// <summary>
        /// 5 MiB, which is 5242880 bytes.
        /// </summary>
        public const int MaxWriteBufferSize = 5 * 1024 * 1024;

        /// <summary>
        /// Local folder under the system temp path, created by the static constructor.
        /// </summary>
        public static readonly string LocalTempPath;
        /// <summary>
        /// 电话
        /// </summary>
        public static readonly string StarrtedDB;

        public static readonly string AddressBookDB;

        public static readonly string AddressBookImageDB;

        public static readonly string CallPath;

        public static readonly string RingTonePath;
        /// <summary>
        /// 日历
        /// </summary>
        public static readonly string CalendarDB;

        public static readonly string ArtworkDB;
        /// <summary>
        /// 短信
        /// </summary>
        public static readonly string SmsDB;
        /// <summary>
        /// 媒体
        /// </summary>
        public static readonly string ItunesDB;

        public static readonly string ItunesCDB;

        public static readonly string ItunesLibraryDB;

        public static readonly string ItunesLocationDB;
        /// <summary>
        ///图片
        /// 
        /// </summary>
        //设备上用户拍摄图片存储路径
        public static readonly string CarmePhotoFloder;
        //缩略图存储路径
        public static readonly string PhotoFloderThumb;
        //缩略图数据库
        public static readonly string PhotoThumbDB;
        //用户图片记录数据库文件
        public static readonly string PhotoFloderDB;

        //新增媒体目录
        public static readonly string MediaPath;
        public static readonly string PhotoDICM;

        public static readonly string FreeBytes;

        public static readonly string TotalBytes;

        /// <summary>
        /// 系统自带铃声目录
        /// </summary>
        public static readonly string SystemRingtones;
        //更新实时电话本时sql语句
        public static readonly string updateLabeValuelSql = "update ABMultiValue set value='{0}' where record_id={1} and property={2} and label=(select rowid from ABMultiValueLabel where value='{3}')";
        /// <summary>
        /// The same update without the label condition, so it changes every matching value for that
        /// record and property.
        /// </summary>
        public static readonly string updateLabeValuelSqlR = "update ABMultiValue set value='{0}' where record_id={1} and property={2} ";
        //转移电话标签
        public static readonly string updateLabelKeySql = "update ABMultiValueLabel set value='{0}' where rowid=(select label from ABMultiValue where record_id={1} and property={2})";
        public static readonly string updateLabeSql = "update ABMultiValue set label={0} where record_id={1} and property={2}";
        //查询
        public static readonly string selectSql = "select *from {0} where record_id={1}";
        /// <summary>
        /// Placeholder order: {0} value, {1} key, {2} record_id, {3} label text, {4} property.
        /// string.Format throws FormatException if fewer than five arguments are passed.
        /// </summary>
        public static readonly string updateAddressSql = "update ABMultiValueEntry set value='{0}' where key={1} and parent_id=(select UID from ABMultiValue where record_id={2} and property={4} and label=(select rowid from ABMultiValueLabel where value='{3}'))";
        /// <summary>
        /// Here {2} is the label text and {3} the identifier.
        /// </summary>
        public static readonly string deleteLabelSql = "delete from ABMultiValue where record_id={0} and property={1} and identifier={3} and label=(select rowid from ABMultiValueLabel where value='{2}')";
        public static readonly string deleteLabelSqls = "delete from ABMultiValue where record_id={0} and property={1} and identifier={2}";
        /// <summary>
        /// {0} is record_id, {1} label text and {2} identifier. This removes the entries belonging
        /// to the matching multi-value row.
        /// </summary>
        public static readonly string deleteMutilKey = "delete from ABMultiValueEntry where parent_id=(select UID from ABMultiValue where record_id={0} and identifier={2} and label=(select rowid from ABMultiValueLabel where value='{1}'))";
        /// <summary>
        /// {0} is record_id, {1} property, {2} label text and {3} identifier.
        /// </summary>
        public static readonly string selectMuitilSql = @"select A.*,B.value as keyvalue FROM ABMultiValueEntry as A LEFT join [ABMultiValueEntryKey] as B On A.[key] = B.rowid where A.parent_id in(select UID from [ABMultiValue] where record_id={0} and property={1} and identifier={3} and label=(select rowid from ABMultiValueLabel where value='{2}'))";
        /// <summary>
        /// The label id is the rowid of the label row whose value is {4}, {3} is the stored value
        /// and {5} the identifier. If no label row matches, the SELECT yields nothing and no row is
        /// inserted.
        /// </summary>
        public static readonly string insertMutil = "insert into ABMultiValue(UID,record_id,property,label,value,identifier) select {0},{1},{2},rowid,'{3}',{5} from ABMultiValueLabel where value='{4}'";
        /// <summary>
        /// Like insertMutil but without a value column. {3} is the label text and {4} the
        /// identifier.
        /// </summary>
        public static readonly string insertMutillabel = "insert into ABMultiValue(UID,record_id,property,label,identifier) select {0},{1},{2},rowid,{4} from ABMultiValueLabel where value='{3}'";
        public static readonly string insertMutilKey = "insert into ABMultiValueEntry(parent_id,key,value) values({0},{1},'{2}')";
        /// <summary>
        /// The group name goes in {0}, and StoreID is fixed at 0.
        /// </summary>
        public static readonly string insertGroup = "INSERT INTO ABGroup(Name,StoreID) VALUES('{0}',0)";
        //星标值
        public static readonly string SetStarredXml = "<key>ABDatabaseUUID</key><string>{0}</string><key>ABIdentifier</key><integer>{1}</integer><key>ABUid</key><integer>{2}</integer><key>Label</key><string>{3}</string><key>Name</key><string>{4}</string><key>Property</key><integer>3</integer><key>Value</key><string>{5}</string>";
        /// <summary>
        /// Runs once, before the first access to any static field. The field initializers above run
        /// before this body.
        /// </summary>
        static IOSConfig()
        {
            LocalTempPath = Path.Combine(Path.GetTempPath(), "ScanAppData");
            StarrtedDB = "/var/mobile/Library/Preferences/com.apple.mobilephone.speeddial.plist";
            AddressBookDB = "/var/mobile/Library/AddressBook/AddressBook.sqlitedb";
            AddressBookImageDB = "/var/mobile/Library/AddressBook/AddressBookImages.sqlitedb";
            CallPath = "/private/var/mobile/Library/CallHistory/call_history.db";
            RingTonePath = "/Library/Ringtones";

            CalendarDB = "/private/var/mobile/Library/Calendar/Calendar.sqlitedb";
            ArtworkDB = "/private/var/mobile/Media/iTunes_Control/Artwork/ArtworkDB";

            SmsDB = "/private/var/mobile/Library/SMS/sms.db";

            ItunesDB = "/private/var/mobile/Media/iTunes_Control/iTunes/iTunesDB";
            ItunesCDB = "/private/var/mobile/Media/iTunes_Control/iTunes/iTunesCDB";
            ItunesLibraryDB = "/var/mobile/Media/iTunes_Control/iTunes/iTunes Library.itlp/Library.itdb";
            ItunesLocationDB = "/var/mobile/Media/iTunes_Control/iTunes/iTunes Library.itlp/Locations.itdb";

            //图片
            CarmePhotoFloder = "var/mobile/Media/DCIM";
            PhotoFloderThumb = "/var/mobile/Media/Photos/Thumbs";
            PhotoThumbDB = "/var/mobile/Media/Photos/Photo Database";
            PhotoFloderDB = "/var/mobile/Media/PhotoData/Photos.sqlite";

            //新增媒体目录
            MediaPath = "/var/mobile/Media";
            PhotoDICM = "/var/mobile/Media/DCIM";

            // FreeBytes and TotalBytes hold names rather than paths.
            FreeBytes = "FSFreeBytes";

            TotalBytes = "FSTotalBytes";

            SystemRingtones = "system:";

            // Directory.CreateDirectory also succeeds when the folder exists. A failure here turns
            // every later use of the class into a TypeInitializationException.
            if (!Directory.Exists(LocalTempPath))
            {
                Directory.CreateDirectory(LocalTempPath);
            }

        }
    }
}
