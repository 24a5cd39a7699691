/*
 * Declares the shared vocabulary that the device, sync and WeChat data code builds on: flag and
 * state enums, callback delegates, read and save contracts, and structs laid out to match native
 * memory. Callers start work through Load, Save, LoadStat or ClearAll. They get back an IAsyncTask
 * and learn of the end through a SyncCompletedHandler or SyncItemCompletedHandler, or by waiting
 * on or cancelling the task. Editable items follow the IDataItem cycle of attach, edit, then
 * accept or reject, and they report to an owning IDataItemList. Several enum names appear in more
 * than one namespace here, so which one a file sees depends on its imports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Cryptography;
using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.Base;
using GALTENEX.Optimization.IOS.COM;
using GALTENEX.Optimization.IOS.Interop;
using GALTENEX.Optimization;
using System.Reflection;
using Winform = System.Windows.Forms;
using System.ComponentModel.Design;

namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// Each named action owns one bit, so actions combine with | and are tested with &amp;; for
    /// example Delete | Commit is 1 + 8 = 9. Nothing is 0, so (action &amp; Nothing) != 0 is never
    /// true; compare with == instead.
    /// </summary>
    [Flags()]
    public enum DataItemAction
    {
        Nothing = 0,
        Delete = 1, //删除数据状态
        Change = 2, //修改数据状态
        Rollback = 4,//复原数据状态
        Commit = 8, //提交数据状态
        Add = 16    //合并数据状态
    }

    public delegate void CancelableProgressChangedEventHandler(object sender, CancelableProgressChangedEventArgs e);

    public delegate void CommadExecuteHandler(object sender, CommadExecuteArgs args);

    public delegate void DataItemChangeEventHandler(object sender, DataItemChangeEventArgs e);

    public delegate void DataItemCommitedEventHandler(object sender, DataItemCommitedEventArgs e);


    /// <summary>
    /// States are distinct bits, so a mask such as Added | Modified (4 + 16 = 20) tests for either
    /// state with a single &amp;. None is 0 and matches no mask.
    /// </summary>
    [Flags()]
    public enum DataItemState
    {
        None = 0,
        Detached = 1,
        Unchanged = 2,
        Added = 4,
        Deleted = 8,
        Modified = 16,
    }
    /// <summary>
    /// Values are plain sequence numbers, not bits, so they cannot be combined. IStatItems.Find and
    /// Contains look items up by one of these, and IStatItem2.Type reports one.
    /// </summary>
    public enum MobileDataType
    {
        Unknown = 0,
        Contact = 1,
        Message = 2,
        Sms = 3,
        Mms = 4,
        iMessage = 5,
        Calllog = 6,
        Event = 7,
        Reminder = 8,
        Bookmark = 9,
        Note = 10,
        Camera = 11,
        Photo = 12,
        Music = 13,
        Movie = 14,
        Media = 15,
        Playlist = 16,
        Recording = 17,
        Ringtone = 18,
        Voicemail = 19,
        Book = 20,
        App = 21,
        AppPhoto = 22,
        AppVideo = 23,
        AppDocument = 24,
        AppData = 25
    }
    /// <summary>
    /// Values are powers of two, but the enum has no Flags attribute. A mix such as Windows |
    /// MacOSX is 3, which is not a defined member, so ToString prints "3" rather than names.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum FriendlyOSType
    {
        Unknown = 0,
        Windows = 1,
        MacOSX = 2,
        Linux = 4,
        FreeBSD = 8,
        Unix = 16
    }
    /// <summary>
    /// Unlike FriendlyOSType, these are sequence numbers. The Windows members from Win95 (5) to
    /// WinNewer (20) run in release order, so a range test such as version &gt;= Win7 (15) also
    /// accepts Win2008R2, Win8, Win81, Win10 and WinNewer.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum FriendlyOSVersion
    {
        Unknown = 0,
        Unix = 1,
        MaxOSX = 2,
        Linux = 3,
        FreeBSD = 4,
        Win95 = 5,
        Win98 = 6,
        WinME = 7, //Window ME
        NT351 = 8,
        NT40 = 9,
        Win2K = 10, //NT50
        XP = 11, //NT51
        Win2003 = 12, //NT52
        Vista = 13, //NT60
        Win2008 = 14, //NT60 || NT61
        Win7 = 15, //NT61
        Win2008R2 = 16, //NT61 R2
        Win8 = 17, //NT62
        Win81 = 18, //NT63
        Win10 = 19, //NT10
        WinNewer = 20,
    }
    /// <summary>
    /// Adds outcome flags, cancellation, blocking waits and progress events to IAsyncResult. The
    /// WaitDone overload with a millisecond timeout lets a caller bound how long it blocks.
    /// </summary>
    public interface IAsyncTask : IAsyncResult
    {
        bool IsSuccessCompleted { get; }
        bool IsCancelled { get; }

        object SyncRoot { get; }

        void Cancel();
        bool WaitDone();
        bool WaitDone(int millisecondsTimeout);
        event ProgressChangedEventHandler ProgressChanged;
    }

    /// <summary>
    /// Adds the produced Result and error details, plus a Completed event of the same handler type
    /// that Load and Save take. Because it is IDisposable, holders should dispose it when they are
    /// done with it.
    /// </summary>
    public interface IAsyncTask2 : IAsyncTask, IAsyncResult, IDisposable
    {
        object WaitResult(int millisecondsTimeout);
        event SyncCompletedHandler Completed;
        event EventHandler Canceling;

        object Result { get; }
        int ErrorCode { get; }
        string ErrorText { get; }
        Exception Error { get; }
    }

    /// <summary>
    /// The folder's Attributes use MediaAttributes, whose Can bits say which edits apply. Category
    /// and Kind come from two separate enums.
    /// </summary>
    public interface IBaseFolder : IRenamableTitledObject, ITitledObject
    {
        MediaFolderCategory Category { get; }
        MediaAttributes Attributes { get; }
        MediaFolderKind Kind { get; }
    }

    public interface IBaseMedia : IRenamableTitledObject, ITitledObject, ITimeObject
    {
        MediaType MediaType { get; }
        long Size { get; }
    }

    public interface IBaseMetaInfo
    {
        string Artist { get; set; }
        string Album { get; set; }
        string Genre { get; set; }
        int Year { get; set; }
    }

    /// <summary>
    /// Joins the task, command and progress contracts, so one object is started by ICommand.Execute
    /// and reports through OnProgress and ProgressPercentage. ITaskProgresser is reached both
    /// directly and through IProgress, and one implementation satisfies both.
    /// </summary>
    public interface ICmdAsyncTask : IAsyncTask, IAsyncResult, ICommand, IProgress, ITaskProgresser
    {
        event EventHandler Complete;
        event EventHandler Executed;
        event EventHandler Executing;
    }

    /// <summary>
    /// Execute takes no arguments and returns nothing. Any input must be set on the object before
    /// it runs, and any outcome must be read from the object afterwards.
    /// </summary>
    public interface ICommand
    {
        void Execute();
    }
    /// <summary>
    /// An editable row tied to an owning IDataItemList. Attach and Detach bind and unbind the
    /// owner, BeginEdit, EndEdit and CancelEdit bracket changes, and AcceptChanges or RejectChanges
    /// settle them. ItemState reports the result as a DataItemState.
    /// </summary>
    public interface IDataItem
    {
        void Attach(IDataItemList owner);
        void Detach();
        void BeginEdit();
        void EndEdit();
        void CancelEdit();
        void AcceptChanges();
        void RejectChanges();
        void Delete();
        void SetModified();
        DataItemState ItemState { get; }
    }

    /// <summary>
    /// RaiseItemChanging and RaiseItemChanged take a DataItemAction, while RaiseItemCommited takes
    /// a DataItemState. The two flag types number their bits differently (Delete is 1 in one and
    /// Deleted is 8 in the other), so they must not be cast into each other.
    /// </summary>
    public interface IDataItemList
    {
        void ListRemove(IDataItem row);
        void RaiseItemChanging(IDataItem row, DataItemAction action);
        void RaiseItemChanged(IDataItem row, DataItemAction action);
        void RaiseItemCommited(IDataItem row, DataItemState state);
    }

    public interface IDataItemListEvent
    {
        event DataItemCommitedEventHandler ItemCommited;
    }
    /// <summary>
    /// Combines the read-only Load and SyncState contract with a collection of per-type stat items.
    /// </summary>
    public interface IDataStatistics2 : IMobileReadSync
    {
        IStatItems Stats { get; }
    }
    /// <summary>
    /// Mixes media metadata with the IDataItem edit cycle and the single-item IMobileItemSync.Save,
    /// so one file can be edited and saved on its own.
    /// </summary>
    public interface IFileMedia : IBaseMedia,  IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync
    {
        string FileName { get; }
        string Path { get; }
        string Extension { get; }
        string MimeType { get; }
        StoreMedium StoreMedium { get; }
        MediaAttributes Attributes { get; }
    }
    /// <summary>
    /// A read-only integer key. IRWIntIdKeyDataItem is the writable form and is also an IDataItem,
    /// whereas this one is not.
    /// </summary>
    public interface IIntIdKeyDataItem
    {
        int Id{get;}
    }
    /// <summary>
    /// Mirrors the read and remove half of System.Collections.IList, with no Add, Insert or indexer
    /// setter. Through this contract a list can shrink but not grow.
    /// </summary>
    public interface IListCollection : ICollection, IEnumerable
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        object this[int index] { get; }
        void Clear();
        bool Contains(object value);
        int IndexOf(object value);
        void Remove(object value);
        void RemoveAt(int index);
    }
    /// <summary>
    /// Folders are keyed by an object Id through IObjectIdKeyDataItem, so an id may be a string, a
    /// number or any other type. How ids compare is up to the implementer.
    /// </summary>
    public interface IMediaFolder : IBaseFolder, IRenamableTitledObject, ITitledObject, IObjectIdKeyDataItem, IDataItem, IMobileItemSync
    {
        string Path { get; }
    }
    /// <summary>
    /// Assign takes an untyped source, so an implementation must check the runtime type itself
    /// before copying.
    /// </summary>
    public interface IMobileAssignable
    {
        void Assign(object source);
    }
    /// <summary>
    /// The outcome comes back both as an IAsyncTask that can be waited on or cancelled and through
    /// callback. userState is the caller's own token for the call.
    /// </summary>
    public interface IMobileClearAll
    {
        IAsyncTask ClearAll(SyncCompletedHandler callback, object userState);
    }
    /// <summary>
    /// Saves one item and reports through the per-item handler type, unlike IMobileSync.Save, which
    /// takes the whole-run SyncCompletedHandler.
    /// </summary>
    public interface IMobileItemSync
    {
        IAsyncTask Save(SyncItemCompletedHandler callback, object userState);
    }
    /// <summary>
    /// This type carries two Save overloads: the inherited one with a single SyncCompletedHandler,
    /// and this one, which adds a SyncItemCompletedHandler for per-item results. Both return an
    /// IAsyncTask.
    /// </summary>
    public interface IMobileListSync : IMobileSync, IMobileReadSync
    {
        IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState);
    }

    /// <summary>
    /// Root of the sync contracts. SyncState exposes the current phase as one value of the
    /// SyncState enum.
    /// </summary>
    public interface IMobileReadSync
    { 
        IAsyncTask Load(SyncCompletedHandler callback, object userState);
        SyncState SyncState { get;}
    }

    /// <summary>
    /// Statistics load apart from the data itself through LoadStat, and StatItem exposes the
    /// figures as Count and Size.
    /// </summary>
    public interface IMobileStatistics
    {
        IStatItem StatItem { get; }
        IAsyncTask LoadStat(SyncCompletedHandler completed, object userState);
    }

    public interface IMobileSync : IMobileReadSync
    {
        IAsyncTask Save(SyncCompletedHandler callback, object userState);
    }

    public interface IObjectIdKeyDataItem
    {
        object Id { get; }
    }
    /// <summary>
    /// SyncResult, ErrorCode and ErrorText are settable here, while UserAbort is read-only.
    /// FireComplete is a separate call from OnProgress.
    /// </summary>
    public interface IProgress : ITaskProgresser
    {
        void FireComplete();
        bool UserAbort { get; }
        object SyncRoot { get; }
        string ErrorText { get; set; }
        int ErrorCode { get; set; }
        SyncResult SyncResult { get; set; }
    }



    public interface IRWIntIdKeyDataItem : IDataItem
    {
        int Id { get; set; }
    }
    /// <summary>
    /// Title is declared read-only in ITitledObject and again read-write here. A class satisfies
    /// both with one public Title property that has a get and a set.
    /// </summary>
    public interface IRenamableTitledObject : ITitledObject
    {
        string Title { get; set; }
    }
    /// <summary>
    /// Exposes the child tasks of a grouped run as an array, each of which can be waited on or
    /// cancelled through IAsyncTask.
    /// </summary>
    public interface ISEMultiAsyncTask
    {
        IAsyncTask[] Tasks { get; }
    }
    /// <summary>
    /// Count is an int and Size a long, so byte totals past int.MaxValue (2,147,483,647) still fit.
    /// </summary>
    public interface IStatItem
    {
        int Count { get; }
        long Size { get; }
        bool IsDirtied { get; }
    }
    /// <summary>
    /// IStatItem2 and IStatItemEx extend IStatItem on separate branches. An item has SDSize only if
    /// its class also implements IStatItemEx, so test with 'as' and check for null.
    /// </summary>
    public interface IStatItem2 : IStatItem
    {
        string Name { get; }
        MobileDataType Type { get; }
    }
    public interface IStatItemEx : IStatItem
    {
        long SDSize { get; }
        long SDExtSize { get; }
    }
    /// <summary>
    /// Enumerates as IStatItem2. Find and Contains look up by MobileDataType, not by Name.
    /// </summary>
    public interface IStatItems : ICollection, IEnumerable, IEnumerable<IStatItem2>
    {
        IStatItem2 Find(MobileDataType type);
        bool Contains(MobileDataType type);
    }
    /// <summary>
    /// Nothing in the int type limits a percentage to 0–100.
    /// </summary>
    public interface ITaskProgresser
    {
        void OnProgress(int percent);
        int ProgressPercentage { get; }
    }

    /// <summary>
    /// Both times are DateTime values, and this contract does not fix whether their Kind is local
    /// or UTC.
    /// </summary>
    public interface ITimeObject
    {
        DateTime AddedTime { get; }
        DateTime ModifiedTime { get; }
    }
    public interface ITitledObject
    {
        string Title { get; }
    }
    #region
    /// <summary>
    /// All four members are read-write strings. HeadImage is a single string here, whereas contact
    /// and message head images elsewhere are string arrays.
    /// </summary>
    public interface IWeChatAccount
    {
        string Id { get; set; }
        string PhoneNumber { get; set; }
        string Name { get; set; }
        string HeadImage { get; set; }
    }

    /// <summary>
    /// Inherits Id from IObjectIdKeyDataItem and the file members from IFileMedia, so an attachment
    /// is saved through the same IMobileItemSync.Save. Thumbpath is settable, unlike Path.
    /// </summary>
    public interface IWeChatAttachment : IFileMedia, IObjectIdKeyDataItem
    {
        string Thumbpath { get; set; }
        bool IsDeleted { get; }
    }

    /// <summary>
    /// The typed indexer and the Add return value are IWeChatAttachment, so callers need no cast.
    /// Remove returns a bool instead of throwing.
    /// </summary>
    public interface IWeChatAttachmentList : ICollection, IEnumerable, IDataItemList, IEnumerable<IWeChatAttachment>
    {
        IWeChatAttachment Add(string filePath, string thumbpath, WeChatAttachmentType msgType);
        IWeChatAttachment Find(object thumbname);
        new void Clear();
        bool Remove(IWeChatAttachment value);
        void RemoveAt(int index);
        new IWeChatAttachment this[int index] { get; }
    }

    /// <summary>
    /// Declares both an int Type and a lower-case type of WechatContactType. C# tells them apart by
    /// case, but case-insensitive languages such as Visual Basic cannot reach both cleanly.
    /// </summary>
    public interface IWeChatContactItem : IWeChatContactItemProperty
    {
        string WeChatId { get; set; }
        string UserName { get; set; }
        int Type { get; set; }
        int CertificationFlag { get; set; }
        string EncodeUserName { get; set; }

        string WeChatAccount { get; }
        string Alias { get; }
        string Description { get; }
        WechatContactType type { get; }
        string[] ContactHeadImage { get; }
        bool IsDeleted { get; }
    }

    public interface IWeChatContactItemList : ICollection, IEnumerable, IDataItemList, IEnumerable<IWeChatContactItem>
    {
        /// <summary>
        /// After five scalar fields, the eight byte arrays follow the order of the DBContact
        /// properties: local, other, remark, head image, profile, social, chat room, brand. All are
        /// byte[], so swapping two compiles without error but stores the blobs under the wrong
        /// property.
        /// </summary>
        IWeChatContactItem Add(string wechatid, string userName, int type, int flag, string encodename,
            byte[] contactlocal, byte[] contactother, byte[] contactremark, byte[] headimage, byte[] profile,
            byte[] social, byte[] chatroom, byte[] brand);
        IWeChatContactItem Find(string userName);
        new void Clear();
        bool Remove(IWeChatContactItem value);
        void RemoveAt(int index);
        new IWeChatContactItem this[int index] { get; }
    }
    /// <summary>
    /// Raw byte blobs, one per contact property. Each is settable, so a contact's stored bytes can
    /// be replaced wholesale.
    /// </summary>
    public interface IWeChatContactItemProperty
    {
        byte[] DBContactLocal { get; set; }
        byte[] DBContactOther { get; set; }
        byte[] DBContactRemark { get; set; }
        byte[] DBContactHeadImage { get; set; }
        byte[] DBContactProfile { get; set; }
        byte[] DBContactSocial { get; set; }
        byte[] DBContactChatRoom { get; set; }
        byte[] DBContactBrand { get; set; }
    }
    /// <summary>
    /// Load takes a bool for deleted records on top of the usual callback and state pair. Contacts
    /// and Threads items each expose IsDeleted.
    /// </summary>
    public interface IWeChatManager
    {
        IWeChatAccount Account { get; }
        IWeChatContactItemList Contacts { get; }
        IWeChatThreadList Threads { get; }
        int MsgTotalCount { get; }
        IAsyncTask Load(SyncCompletedHandler completed, object userState, bool bLoadDeleted);
    }

    /// <summary>
    /// A message carries several keys: TableId and LocalId as ints, and ServerId as a long, which
    /// is the key IWeChatMsgItemList.Find takes. Sender is settable, but SenderName and
    /// SenderHeadImage are read-only.
    /// </summary>
    public interface IWeChatMsgItem : IDataItem, IMobileItemSync
    {
        string ChatId { get; set; }

        int TableId { get; set; }

        int LocalId { get; set; }

        long ServerId { get; set; }

        DateTime MsgTime { get; set; }

        string Msg { get; set; }

        int Status { get; set; }

        int Type { get; set; }

        int Des { get; set; }

        string Sender { get; set; }

        string SenderName { get; }

        string[] SenderHeadImage { get; }

        WeChatAttachmentType AttachmentType { get; }

        IWeChatAttachmentList WeChatAttachments { get; }

        DataRecord Rawdata { get; }

        bool IsDeleted { get; }
    }
    public interface IWeChatMsgItemList : ICollection, IEnumerable, IDataItemList, IEnumerable<IWeChatMsgItem>
    {
        /// <summary>
        /// The ten Add arguments follow the order of the settable properties from ChatId to Sender.
        /// Five of them are int (tableid, localid, status, type, des), so a swap among those
        /// compiles silently.
        /// </summary>
        IWeChatMsgItem Add(string chatid, int tableid, int localid, long serverid, DateTime modifytime, string msg, int status, int type, int des, string sender);
        IWeChatMsgItem Find(long serverid);
        new void Clear();
        bool Remove(IWeChatMsgItem value);
        void RemoveAt(int index);
        new IWeChatMsgItem this[int index] { get; }
    }

    /// <summary>
    /// ChatId is the key that IWeChatThreadList.Find takes, and each thread holds its own
    /// IWeChatMsgItemList.
    /// </summary>
    public interface IWeChatThread : IDataItem
    {
        string ChatId { get; set; }

        IWeChatMsgItemList WeChatMsgItems { get; }

        DateTime Time { get; set; }

        string StrRes { get; set; }

        byte[] ByteRes { get; set; }

        string ChatName { get; }

        string[] ChatImage { get; }

        WeChatThreadType ThreadType { get; }

        bool IsDeleted { get; }
    }
    public interface IWeChatThreadList : ICollection, IEnumerable, IDataItemList, IEnumerable<IWeChatThread>
    {
        IWeChatThread Add(string chatid, DateTime modifytime, string strres, byte[] byres);

        IWeChatThread Find(string chatid);

        new void Clear();

        bool Remove(IWeChatThread value);

        void RemoveAt(int index);

        new IWeChatThread this[int index] { get; }
    } 
    #endregion

 
    /// <summary>
    /// Levels are single bits, and All is their OR: 1 + 2 + 4 + 8 + 16 = 31, so a filter can test
    /// level &amp; mask. The enum has no Flags attribute, so a mix such as Warn | Error (24) prints
    /// as a number.
    /// </summary>
    public enum LogerLevel
    {
        Trace = 1,
        Debug = 2,
        Info = 4,
        Warn = 8,
        Error = 16,
        All = 31
    }
    /// <summary>
    /// CanAll is 0x01 | 0x02 | 0x04 | 0x80 | 0x100 = 0x187 (391). It leaves out NewAdded,
    /// IsUploading, IsDeleteting, IsMovingPlace, System and NeedDaemonAdd, so granting CanAll sets
    /// none of those bits.
    /// </summary>
    [Flags()]
    public enum MediaAttributes
    {
        None = 0x0,
        CanRemove = 0x01,
        CanRename = 0x02,
        CanModify = 0x04,
        NewAdded = 0x08,
        IsUploading = 0x10,
        IsDeleteting = 0x20,
        IsMovingPlace = 0x40,
        CanAdd = 0x80, //can modify add new items
        CanDelete = 0x100,	//can modify delete items
        CanAll = CanRemove | CanRename | CanModify | CanAdd | CanDelete,
        System = 0x0200,
        NeedDaemonAdd = 0x0400
    }
    /// <summary>
    /// Sequence values from None (0) to iCloud (10), not bits, so a folder has exactly one
    /// category.
    /// </summary>
    public enum MediaFolderCategory
    {
        [Obfuscation(Exclude = true)]
        None = 0,
        [Obfuscation(Exclude = true)]
        Library,
        [Obfuscation(Exclude = true)]
        Camera,
        [Obfuscation(Exclude = true)]
        Download,
        [Obfuscation(Exclude = true)]
        Virtual,
        [Obfuscation(Exclude = true)]
        MyStream,
        [Obfuscation(Exclude = true)]
        SharedStream,
        [Obfuscation(Exclude = true)]
        CloudCamera,
        [Obfuscation(Exclude = true)]
        RecentlyDeleted,
        [Obfuscation(Exclude = true)]
        Local,
        [Obfuscation(Exclude = true)]
        iCloud
    }
    /// <summary>
    /// Smart, Preset and Auto are separate bits (1, 2, 4) and Normal is 0, but there is no Flags
    /// attribute. Smart | Auto (5) is legal, yet ToString gives "5".
    /// </summary>
    public enum MediaFolderKind
    {
        [Obfuscation(Exclude = true)]
        Normal = 0,
        [Obfuscation(Exclude = true)]
        Smart = 1,
        [Obfuscation(Exclude = true)]
        Preset = 1 << 1,//0000 0010
        [Obfuscation(Exclude = true)]
        Auto = 1 << 2//0000 0100
    }
    /// <summary>
    /// Within ZALRELIN.AppData.Device this unqualified name resolves to this enum, ahead of the
    /// imported GALTENEX.Optimization.IOS.COM.MediaType. Code that imports both namespaces
    /// elsewhere must qualify the name.
    /// </summary>
    public enum MediaType
    {
        [Obfuscation(Exclude = true)]
        Unknown = 0x0000,
        [Obfuscation(Exclude = true)]
        Audio = 0x0001,
        [Obfuscation(Exclude = true)]
        Video = 0x0002,
        [Obfuscation(Exclude = true)]
        Image = 0x0004,
        [Obfuscation(Exclude = true)]
        App = 0x0008,
        [Obfuscation(Exclude = true)]
        Text = 0x0010,
        [Obfuscation(Exclude = true)]
        Book = 0x0020,
        [Obfuscation(Exclude = true)]
        Playlist = 0X0040,
        [Obfuscation(Exclude = true)]
        Archive = 0x0080,
        /// <summary>
        /// Media is Audio | Video = 3, so (type &amp; Media) != 0 matches either kind, while ==
        /// Media matches only a value with both bits set.
        /// </summary>
        [Obfuscation(Exclude = true)]
        Media = Audio | Video,
        [Obfuscation(Exclude = true)]
        vCard = 0x0100,
        TextFile = 0x200
    }
    /// <summary>
    /// These are sequence values, not bit widths: OS64Bits is 3, so the number must not be read as
    /// a size.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum OSBits
    {
        Unknown = 0,
        OS16Bits = 1,
        OS32Bits = 2,
        OS64Bits = 3
    }
    /// <summary>
    /// Sequential layout makes the field order match the native structure, so fields must not be
    /// reordered. dwOSVersionInfoSize is set to Marshal.SizeOf of this struct before the native
    /// call that fills it. With no CharSet on StructLayout, the default Ansi applies, so
    /// szCSDVersion is 128 single-byte characters held inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OSVERSIONINFOEX
    {
        public UInt32 dwOSVersionInfoSize;
        /// <summary>
        /// Major version number of the operating system.
        /// </summary>
        public UInt32 dwMajorVersion;
        /// <summary>
        /// Minor version number of the operating system.
        /// </summary>
        public UInt32 dwMinorVersion;
        /// <summary>
        /// Build number of the operating system.
        /// </summary>
        public UInt32 dwBuildNumber;
        /// <summary>
        /// Operating system identifier. This member can be one of the several values that is listed in topic "VER_PLATFORM_XXXX".
        /// </summary>
        public UInt32 dwPlatformId;
        /// <summary>
        /// Null-terminated string, such as "Service Pack 3", that indicates the latest Service Pack installed on the system. 
        /// If no Service Pack has been installed, the string is empty.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szCSDVersion;
        /// <summary>
        /// Major version number of the latest Service Pack installed on the system. 
        /// For example, for Service Pack 3, the major version number is 3. If no Service Pack has been installed, the value is zero.
        /// </summary>
        public UInt16 wServicePackMajor;
        /// <summary>
        /// Minor version number of the latest Service Pack installed on the system. 
        /// For example, for Service Pack 3, the major version number is 0. If no Service Pack has been installed, the value is zero.
        /// </summary>
        public UInt16 wServicePackMinor;
        /// <summary>
        /// Bit flags that identify the product suites available on the system.
        /// </summary>
        public UInt16 wSuiteMask;
        /// <summary>
        /// Any additional information about the system.
        /// </summary>
        public byte wProductType;
        /// <summary>
        /// Kept so the managed size equals the native size; dropping it would change Marshal.SizeOf
        /// and the value written into dwOSVersionInfoSize.
        /// </summary>
        public byte wReserved;
    }

    /// <summary>
    /// The IntPtr fields change width between 32-bit and 64-bit processes, so this one declaration
    /// matches the native layout in either.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEM_INFO
    {
        //维持/排列正确的Byte
        public short wProcessorArchitecture;
        public short wReserved;

        public int dwPageSize;
        public IntPtr lpMinimumApplicationAddress;
        public IntPtr lpMaximumApplicationAddress;
        public IntPtr dwActiveProcessorMask;
        public int dwNumberOfProcessors;
        public int dwProcessorType;
        public int dwAllocationGranularity;
        public Int16 wProcessorLevel;
        public Int16 wProcessorRevision;
    }

    /// <summary>
    /// Sequence values, so a medium is exactly one of these. Unknown (0) is what an unset field
    /// reads as.
    /// </summary>
    public enum StoreMedium
    {
        [Obfuscation(Exclude = true)]
        Unknown = 0,
        [Obfuscation(Exclude = true)]
        Memory,
        [Obfuscation(Exclude = true)]
        SDCard,
        [Obfuscation(Exclude = true)]
        BuiltinCard,
        [Obfuscation(Exclude = true)]
        Local,
        [Obfuscation(Exclude = true)]
        Cloud,
        [Obfuscation(Exclude = true)]
        Root
    }
    /// <summary>
    /// Plain values 0 to 3, unlike DataItemAction's bits. Here Delete is 2 and Change is 3, while
    /// in DataItemAction Delete is 1 and Change is 2, so casting between the two by number mixes
    /// them up.
    /// </summary>
    public enum SyncItemAction
    {
        None = 0,
        Add = 1,
        Delete = 2,
        Change = 3
    }
    public enum SyncResult
    {
        //所有的错误说明，都定义这里
        [Obfuscation(Exclude = true)]
        Unknown = 0,
        /// <summary>
        /// Unknown is 0, the default of an unset field, so a result nobody assigned reads as
        /// Unknown rather than Success.
        /// </summary>
        [Obfuscation(Exclude = true)]
        Success = 1,
        [Obfuscation(Exclude = true)]
        Failed = 2,
        [Obfuscation(Exclude = true)]
        Timeout = 3,
        [Obfuscation(Exclude = true)]
        Cancelled = 4
    }
    /// <summary>
    /// One phase at a time, not bits. None (0) is the value before any load or save has set it.
    /// </summary>
    public enum SyncState
    {
        None = 0,
        Loading = 1,
        Loaded = 2,
        Saving = 3,
        Error = 4
    }
    public delegate void SyncCompletedHandler(object sender, SyncCompletedEventArgs e);
    public delegate void SyncItemCompletedHandler(object sender, SyncItemCompletedEventArgs e);
    public delegate void SyncPageReadHandler(object sender, SyncPageReadEventArgs e);
    /// <summary>
    /// Has the same shape as System.Action, but the two delegate types do not convert to each other
    /// implicitly.
    /// </summary>
    public delegate void VoidReturnHandler();
    /// <summary>
    /// Values count up by one from Unknown (0), so Normal is 1 and TransferMoney is 19. Inserting a
    /// member in the middle would shift every later number.
    /// </summary>
    public enum WeChatAttachmentType
    {
        Unknown = 0,
        Normal,
        Image,
        Audio,
        Video,
        Gif,
        ContactCard,
        Location,
        RealtimeLocation,
        File,
        RedPack,
        PublicNews,
        Notice,
        UserNotice,
        Announcement,
        VideoMsg,
        AudioMsg,
        ForwardVideo,
        ForwardPublicNews,
        TransferMoney
    }
    /// <summary>
    /// No explicit values, so Normal is 0 and a default WeChatThreadType reads as Normal.
    /// </summary>
    public enum WeChatThreadType
    {
        Normal,
        Room,
        News,
        Subscription

    }
    /// <summary>
    /// Genreal is 0, so a default WechatContactType reads as Genreal.
    /// </summary>
    public enum WechatContactType
    {
        Genreal,
        Public,
        Room
    }
    /// <summary>
    /// Values 1 to 3 match the Win32 product type codes stored in OSVERSIONINFOEX.wProductType, so
    /// that byte can be cast to this enum.
    /// </summary>
    public enum WindowsProductType
    {
        NTWorkStation = 1,
        NTDomainController = 2,
        NTServer = 3
    }
}
namespace ZALRELIN.AppData.Device.Base
{
    /// <summary>
    /// Numbered 0 to 12 with Unknown last, so Unknown is 12 and a default AccountType is WeChatId
    /// (0), not Unknown.
    /// </summary>
    public enum AccountType
    {
        WeChatId = 0, 
        Name = 1,  
        NamePinyin = 2,
        AliasFirst=3,
        AliasUpperFirst=4,
        Alias=5,
        Description=6,
        Tag=7,
        Image=8,
        other=9,
        PhoneNumber=10,
        Address=11,
        Unknown=12
    }
    /// <summary>
    /// Writes are bracketed by the separate calls BeginUpdate, EndUpdate and Commit. Being
    /// IDisposable, an instance belongs in a using block.
    /// </summary>
    public interface IWeChatContacts : IDisposable
    {
        bool Exists { get; }
        int GetWeChatContactsCount();
        IList<BaseWeChatContactRecord> GetItems();
        BaseWeChatContactItem<BaseWeChatContactRecord> GetContactInfo(string chatid, string filepath = "");
        int UpdateItem(BaseWeChatContactItem<BaseWeChatContactRecord> item);
        int ClearAll();
        void BeginUpdate();
        void EndUpdate();
        void Commit();
    }
    /// <summary>
    /// Has the same read members as IWeChatFtsMessage and the read half of IWeChatMessage, but none
    /// of these derives from another. Code that accepts one type cannot take the others without an
    /// adapter.
    /// </summary>
    public interface IWeChatDeletedDB : IDisposable
    {
        bool Exists { get; }
        int GetWeChatMsgTotalCount();
        int GetWeChatChatCount();
        int GetWeChatChatMsgCount(string wechatid);
        IList<BaseWeChatChatRecord> GetItems();
    }
    public interface IWeChatFtsMessage : IDisposable
    {
        bool Exists { get; }
        int GetWeChatMsgTotalCount();
        int GetWeChatChatCount();
        int GetWeChatChatMsgCount(string wechatid);
        IList<BaseWeChatChatRecord> GetItems();
    }
    /// <summary>
    /// Adds attachment reads, updates of a whole thread item and GetMaxLocalId per chat id to the
    /// shared read members. Writes use the same BeginUpdate, EndUpdate and Commit calls as
    /// IWeChatContacts.
    /// </summary>
    public interface IWeChatMessage : IDisposable
    {
        bool Exists { get; }
        int GetWeChatMsgTotalCount();
        int GetWeChatChatCount();
        int GetWeChatChatMsgCount(string wechatid);
        IList<BaseWeChatChatRecord> GetItems();
        IList<BaseWeChatAttachmentRecord> GetAttachments();
        int UpdateItem(BaseWeChatMessageThreadItem<BaseWeChatChatRecord> item);
        int ClearAll();
        void BeginUpdate();
        void EndUpdate();
        void Commit();
        int GetMaxLocalId(string chatid);
    }
}
namespace ZALRELIN.AppData.IOS
{
    /// <summary>
    /// Starts at 1, so the default value 0 is not a named member. Enum.IsDefined catches such an
    /// unset value.
    /// </summary>
    public enum BackupAppKind
    {
        Wechat = 1,
        Whatsapp = 2,
        Viber = 3,
        Kik = 4,
        Line = 5
    }
}
namespace ZALRELIN.AppData.Serialization
{
    public interface ISerializationCallback
    {
        void OnSerialization(object sender);
    }

    //定义一个枚举数据找到，数据类型空，真，假，整数，浮点数，日期，数据流，文字，UID，阵列，字典
    public enum NSDataType
    {
        /// <summary>
        /// The same kind under another enum has a different number: Array is 9 here but 160 in
        /// PListDataType, so one cannot be cast to the other.
        /// </summary>
        Unknown = 0,
        Null = 1,
        Boolean = 2,
        Integer = 3,
        Real = 4,
        Date = 5,
        Data = 6,
        String = 7,
        UID = 8,
        Array = 9,
        Dict = 10
    }

    //定义一个枚举类型，数据类型，文件，二进制文件
    public enum NSPropertyListFormat
    {
        /// <summary>
        /// XML is 1 and Binary is 2 here, but 100 and 200 in CFPropertyListFormat, so map by name,
        /// not by cast.
        /// </summary>
        Unknown = 0,
        XML = 1,
        Binary = 2
    }

    /*
   	 * ---------8bit 单位：
   	 * Bit0-3 数据类型.
   	 * Bit4-7 附加信息.
   	 * 
   	 * 1.数据类型（4bit）.
   	 * PlistNull						: 0
   	 * PlistBool						: 0 8 9   0:false, 8:null, 9:true
   	 * PlistInt							: 1
   	 * PlistUint						: 2
   	 * PlistReal						: 3
   	 * PlistDate						: 3
   	 * PlistData						: 4
   	 * PlistString/PlistUTF16			: 5
   	 * PlistUID						    : 8
   	 * PlistArray						: a
   	 * PlistSet							: b
   	 * PlistDict						: d
   	 * 
   	 * 2.附加信息（4bit）
   	 *
   	 * 3.Data
   	 * byte							bool, always 0
   	 * PlistInt						8 << n(1 2 3 4)
   	 * PlistReal						8 << 2(float) or 2 << 3(double)
   	 * PlistDate						8 << 2(float) or 2 << 3(double)
   	 * PlistData						16进制表示长度，len > 0b1110
   	 * PlistString/PlistUTF16			...................
   	 * PlistUID						    1n-1 bytes
   	 * PlistArray						...................
   	 * PlistSet							...................
   	 * PlistDict						...................
   	 */
    //定义一个列表
    internal enum PListDataType : byte
    {
        /// <summary>
        /// Null and Bit8 share 0, so ToString of 0 may give either name.
        /// </summary>
        Null = 0,
        Bit8 = 0,
        /// <summary>
        /// Bit8 to Bit128 (0–4) are size codes in the low nibble, and the byte count is 1 &lt;&lt;
        /// code: Bit8 gives 1 byte, Bit32 gives 4 bytes, Bit128 gives 16 bytes.
        /// </summary>
        Bit16 = 1,
        Bit32 = 2,
        Bit64 = 3,
        Bit128 = 4,
        False = 8,
        True = 9,
        Fill = 15,
        /// <summary>
        /// Integer (0x10) to Dict (0xD0) are high-nibble type markers. A marker byte is split with
        /// Mask: for example 0xD3 &amp; Mask gives 0xD0 (Dict) and 0xD3 &amp; 0x0F gives 3.
        /// </summary>
        Integer = 16,
        Real = 32,
        Date = 48,
        Data = 64,
        String = 80,
        UnicodeString = 96,
        Unknown70 = 112,
        UID = 128,
        Array = 160,
        Set = 192,
        Dict = 208,
        /// <summary>
        /// Mask is 240 (0xF0) and keeps only the high nibble. The enum is byte-based, so every
        /// member fits in one marker byte.
        /// </summary>
        Mask = 240
    }
}
namespace GALTENEX.Optimization.IOS.COM
{
    /// <summary>
    /// Byte counts are longs. Deriving blocks as FileSystemFreeBytes / FileSystemBlockSize divides
    /// by zero if the block size was never filled in.
    /// </summary>
    public struct AFCDeviceInfo
    {
        public string Model;
        public long FileSystemTotalBytes;
        public long FileSystemFreeBytes;
        public int FileSystemBlockSize;
    }
    /// <summary>
    /// There is no StructLayout attribute, but C# structs default to sequential layout, so field
    /// order still matters when marshalling. Unk1 is a 16-character inline string.
    /// </summary>
    public struct AMDDevice
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Unk1;

        public System.IntPtr ProductId;
        public System.IntPtr Id;

        public int unknown1;
        public int unknown2;

        public System.IntPtr lockdown_conn;
    }
    /// <summary>
    /// Pack = 1 removes padding, so the delegate field follows the three uints directly and
    /// marshals as a function pointer. All fields are private and there is no constructor, so
    /// managed code cannot set them directly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AMDeviceNotification
    {
        private uint unknown0;
        private uint unknown1;
        private uint unknown2;
        private DeviceNotificationCallback callback;
        private uint unknown3;
    }
    /// <summary>
    /// With Pack = 1, msg sits right after the pointer with no padding. Its value is one of
    /// Connected, Disconnected or Unknown.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AMDeviceNotificationCallbackInfo
    {
        public System.IntPtr dev_ptr;

        public NotificationMessage msg;
    }
    /// <summary>
    /// Native code calls this through a Cdecl function pointer. The managed delegate must stay
    /// referenced while native code holds it, or the garbage collector may collect it and the
    /// callback would run through a stale pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void AmRestoreDeviceNotificationCallback(ref AmRecoveryDevice device);
    /// <summary>
    /// A device in recovery mode, as the restore notification hands it over.
    /// </summary>
    public struct AmRecoveryDevice
    {
    }
    public enum CFPropertyListFormat
    {
        OpenStepFormat = 1,
        XMLFormat = 100,
        BinaryFormat = 200
    }
    /// <summary>
    /// Unicode and UTF16 share 0x100, so ToString of that value may give either name, and a switch
    /// cannot list both as separate cases.
    /// </summary>
    public enum CFStringEncoding
    {
        WindowsLatin1 = 0x0500,
        ISOLatin1 = 0x0201,
        ASCII = 0x0600,
        UTF8 = 0x08000100,
        Unicode = 0x100,
        UTF16 = 0x100,
        UTF16BE = 0x10000100,
        UTF16LE = 0x14000100
    }
    /// <summary>
    /// Sequence values, so a default CFTypes reads as CFArray (0).
    /// </summary>
    public enum CFTypes
    {
        CFArray = 0,
        CFBoolean = 1,
        CFData = 2,
        CFNumber = 3,
        CFDictionary = 4,
        CFString = 5
    }
    /// <summary>
    /// psn arrives as a BSTR and pInOutReceiver as a COM interface, and the marshaller converts
    /// both. There is no UnmanagedFunctionPointer attribute, unlike the Cdecl delegates here, so
    /// the platform default calling convention applies.
    /// </summary>
    public delegate void ConnNotificationCallback(IntPtr devAcess, [MarshalAs(UnmanagedType.BStr)] string psn,
        [MarshalAs(UnmanagedType.Interface)] object pInOutReceiver, emConnType connType);
    /// <summary>
    /// Times and file kind arrive as BSTR strings, not DateTime, so callers parse szMTime and
    /// szBirthTime themselves.
    /// </summary>
    public struct DevFileOrDirInfo
    {
        public uint iBlocks;
        public uint nlink;
        public long iSize;
        [MarshalAs(UnmanagedType.BStr)]
        public string szMTime;
        [MarshalAs(UnmanagedType.BStr)]
        public string szBirthTime;
        [MarshalAs(UnmanagedType.BStr)]
        public string szIfmt;
    }
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DeviceEventSink(IntPtr str, IntPtr user);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DeviceNotificationCallback(ref AMDeviceNotificationCallbackInfo callback_info);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DfuConnectCallback(IntPtr device, IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DfuDisconnectCallback(IntPtr device, IntPtr ctx);
    /// <summary>
    /// Being const, these strings are copied into every assembly that uses them at compile time, so
    /// changing a path means rebuilding those assemblies too. iMobileDeviceLib is a bare file name,
    /// so the loader searches for it on the usual library paths.
    /// </summary>
    public static class Constants
    {
        // Constant definitions used for PInvoke. 
        public const string SystemLibrary = "/usr/lib/libSystem.dylib";

        public const string System_CLibrary = "/usr/lib/system/libSystem_c.dylib";

        public const string MobileDeviceLibrary = "/System/Library/PrivateFrameworks/MobileDevice.framework/MobileDevice";

        public const string CoreFoundationLibrary = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

        public const string AirTrafficHostLibrary = "/System/Library/PrivateFrameworks/AirTrafficHost.framework/AirTrafficHost";

        public const string iMobileDeviceLib = "MobileDevice.dylib";
    }
    public enum emConnType
    {
        emConnection = 0,
        emDisconnect = 1
    }
    /// <summary>
    /// Values skip 4, so a loop over 1 to 5 would hit an undefined member.
    /// </summary>
    public enum emDevFileOperateType
    {
        emDevFileReadOnly = 1,
        emDevFileOverride = 2,
        emDevFileCreate = 3,
        emDevFileAdditional = 5
    }
    /// <summary>
    /// Same numbering as System.IO.SeekOrigin (Begin 0, Current 1, End 2), so a SeekOrigin cast
    /// through int maps across.
    /// </summary>
    public enum emDevFileSeekType
    {
        emDevSeekSet = 0,
        emDevSeekCur = 1,
        emDevSeekEnd = 2
    }
    public enum emPhotodbDataType
    {
        emPhotoAll = 0,
        emCamPhoto = 1,
        emPhotoLib = 2
    }
    public enum emProgress
    {
        emProgressCount = 0,
        emProgressCur = 1,
        emProgressEnd = 2,
        emProgressCompressCount = 3,
        emProgressCompressCur = 4,
        emProgressCompressEnd = 5,
        emProgressUpdataing = 6,
        emProgressUpdataEnd = 7
    }
    /// <summary>
    /// A default HashVersion is Hash58 (0), not NoHash (3).
    /// </summary>
    public enum HashVersion
    {
        Hash58 = 0,
        Hash72 = 1,
        HashAB = 2,
        NoHash = 3
    }
    public enum MediaExtension
    {
        MP3 = 0x4D503320,
        MP4 = 0x4D503420
    }
    /// <summary>
    /// Not a clean bit set: VideoPodcast (6) is Movie | Podcast, TVShowEx (0x60) is MusicVideo |
    /// TVShow, and All is 0, so (x &amp; All) != 0 is never true; compare with == instead.
    /// </summary>
    public enum MediaType
    {
        All = 0x00000000,
        Music = 0x00000001,
        Movie = 0x00000002,
        Podcast = 0x00000004,
        VideoPodcast = 0x00000006,
        Audiobook = 0x00000008,
        MusicVideo = 0x00000020,
        TVShow = 0x00000040,
        TVShowEx = 0x00000060,
        Unknown = 0x00002004,
        VideoPodcastEx = 0x00002006,
        Unknown1 = 0x00202001,
        Epub = 0x00400000,
        PDF = 0x00800000,
        Ringtones = 0x00004000
    }
    /// <summary>
    /// Starts at 1, so a zeroed field matches no named message.
    /// </summary>
    public enum NotificationMessage
    {
        Connected = 1,
        Disconnected = 2,
        Unknown = 3
    }
    /// <summary>
    /// szLocate is an inline buffer of 304 characters, and a longer string is cut to fit when
    /// marshalled.
    /// </summary>
    public struct PhotoVedio
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 304)]
        public string szLocate;
        public int iType;
        public int iLocateID;
        public ulong iFilesize;
    }
    /// <summary>
    /// Date and time come as separate 16-character strings, so a caller joins and parses them. The
    /// length is a float.
    /// </summary>
    public struct RecordingInfo
    {
        public uint ulID;
        public float fLengthTime;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szTime;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szLocation;
    }
    /// <summary>
    /// Shares the (device, ctx) shape with the Dfu callbacks, but C# does not convert one delegate
    /// type into another, so each needs its own instance.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void RecoveryConnectCallback(IntPtr device, IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void RecoveryDisconnectCallback(IntPtr device, IntPtr ctx);
}

namespace GALTENEX.Optimization.IOS.Interop
{
    /// <summary>
    /// This enum has the same members as the one in GALTENEX.Optimization.IOS.COM, but the two are
    /// distinct types. Passing one where the other is expected needs a cast through int.
    /// </summary>
    public enum CFPropertyListFormat
    {
        OpenStepFormat = 1,
        XMLFormat = 100,
        BinaryFormat = 200
    }
    /// <summary>
    /// Repeats the COM enum's values, including the shared 0x100 for Unicode and UTF16, yet it is a
    /// distinct type.
    /// </summary>
    public enum CFStringEncoding
    {
        WindowsLatin1 = 0x0500,
        ISOLatin1 = 0x0201,
        ASCII = 0x0600,
        UTF8 = 0x08000100,
        Unicode = 0x100,
        UTF16 = 0x100,
        UTF16BE = 0x10000100,
        UTF16LE = 0x14000100
    }
}
