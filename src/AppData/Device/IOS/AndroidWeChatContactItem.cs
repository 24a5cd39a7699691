/*
 * Wraps one WeChat contact record and exposes its columns as properties that read and write the
 * BaseWeChatContactRecord held by the DataItem base. An item can be built empty, around an
 * existing record, or from the separate column values and raw byte blobs of one contact row.
 * Assign copies the same writable fields from any other contact item. Save hands back whatever
 * GetSaveTask returns, which here is null, so callers must check before waiting on it. Dispose
 * clears the record's reference fields and then drops the record, so no Record-backed property can
 * be used after it.
 */
using System;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.IOS.WeChat;

namespace ZALRELIN.AppData.Device.IOS
{
    internal class AndroidWeChatContactItem : DataItem<BaseWeChatContactRecord>, IWeChatContactItem
    {
        private AndroidWeChatManager wechatManager;

        /// <summary>
        /// The field-by-field constructor chains here and then writes through Record, so it depends
        /// on the base parameterless constructor leaving a record that can be written.
        /// </summary>
        internal AndroidWeChatContactItem(AndroidWeChatManager manager)
        {
            this.wechatManager = manager;
        }

        internal AndroidWeChatContactItem(AndroidWeChatManager manager, BaseWeChatContactRecord record)
            : base(record)
        {
            this.wechatManager = manager;
        }

        /// <summary>
        /// Every argument goes to the Record-backed property of the same meaning; the byte arrays
        /// are stored as raw, undecoded blobs.
        /// </summary>
        internal AndroidWeChatContactItem(AndroidWeChatManager manager, string wechatid, string userName, int type, int flag, string encodename, byte[] contactlocal, byte[] contactother, byte[] contactremark, byte[] headimage, byte[] profile, byte[] social, byte[] chatroom, byte[] brand)
            : this(manager)
        {
            WeChatId = wechatid;
            UserName = userName;
            Type = type;
            CertificationFlag = flag;
            EncodeUserName = encodename;
            DBContactLocal = contactlocal;
            DBContactOther = contactother;
            DBContactRemark = contactremark;
            DBContactHeadImage = headimage;
            DBContactProfile = profile;
            DBContactSocial = social;
            DBContactChatRoom = chatroom;
            DBContactBrand = brand;
        }
        /// <summary>
        /// Copies only the thirteen writable fields. WeChatAccount, Alias, Description, type,
        /// ContactHeadImage, IsDeleted and Id stay as they were. A source that is not an
        /// IWeChatContactItem, including null, is ignored without error.
        /// </summary>
        public void Assign(object source)
        {
            IWeChatContactItem contactitem = source as IWeChatContactItem;
            if (contactitem != null)
            {
                WeChatId = contactitem.WeChatId;
                UserName = contactitem.UserName;
                Type = contactitem.Type;
                CertificationFlag = contactitem.CertificationFlag;
                EncodeUserName = contactitem.EncodeUserName;
                DBContactLocal = contactitem.DBContactLocal;
                DBContactOther = contactitem.DBContactOther;
                DBContactRemark = contactitem.DBContactRemark;
                DBContactHeadImage = contactitem.DBContactHeadImage;
                DBContactProfile = contactitem.DBContactProfile;
                DBContactSocial = contactitem.DBContactSocial;
                DBContactChatRoom = contactitem.DBContactChatRoom;
                DBContactBrand = contactitem.DBContactBrand;
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return GetSaveTask(completed, userState);
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Id is kept on the item itself, not on the record, so Assign does not copy it and Dispose
        /// does not reset it.
        /// </summary>
        public int Id { get; set; }


		/// <summary>
		/// Read-only here; the value comes from Record.name, which this class never sets.
		/// </summary>
		public string WeChatAccount{
			get{ return Record.name; }
		}

		public string Alias{
			get{ return Record.alias; }
		}

		public string Description{
			get{ return Record.description; }
		}

		/// <summary>
		/// This lower-case type returns the WechatContactType in Record.type, while the int Type
		/// property below reads Record.leveltype; the two are separate fields.
		/// </summary>
		public WechatContactType type{
			get{ return Record.type; }
		}


		public string[] ContactHeadImage{
			get{ return Record.wechatheadimages; }
		}




        public string WeChatId
        {
            get { return Record.wechatid; }
            set { Record.wechatid = value; }
        }

        public string UserName
        {
            get { return Record.username; }
            set { Record.username = value; }
        }

        /// <summary>
        /// Backed by Record.leveltype, not Record.type.
        /// </summary>
        public int Type
        {
            get { return Record.leveltype; }
            set { Record.leveltype = value; }
        }

        /// <summary>
        /// Backed by Record.flag, the value the row constructor receives as flag.
        /// </summary>
        public int CertificationFlag
        {
            get { return Record.flag; }
            set { Record.flag = value; }
        }

        public string EncodeUserName
        {
            get { return Record.encodename; }
            set { Record.encodename = value; }
        }

        /// <summary>
        /// The DBContact properties return the stored arrays directly, so a change made to a
        /// returned array also changes the record.
        /// </summary>
        public byte[] DBContactLocal
        {
            get { return Record.localcontact; }
            set { Record.localcontact = value; }
        }

        public byte[] DBContactOther
        {
            get {  return Record.othercontact; }
            set {  Record.othercontact = value; }
        }

        public byte[] DBContactRemark
        {
            get {  return Record.remarkcontact; }
            set {  Record.remarkcontact = value; }
        }

        public byte[] DBContactHeadImage
        {
            get {  return Record.byheadimage; }
            set {  Record.byheadimage = value; }
        }

        public byte[] DBContactProfile
        {
            get {  return Record.profile; }
            set {   Record.profile = value; }
        }

        public byte[] DBContactSocial
        {
            get {  return Record.social; }
            set {   Record.social = value; }
        }

        public byte[] DBContactChatRoom
        {
            get {  return Record.chatroom; }
            set {   Record.chatroom = value; }
        }

        public byte[] DBContactBrand
        {
            get {  return Record.brand; }
            set {   Record.brand = value; }
        }

        /// <summary>
        /// Read-only here; nothing in this class sets Record.isdeleted.
        /// </summary>
        public bool IsDeleted
        {
            get { return Record.isdeleted; }
        }
        /// <summary>
        /// Only reference-typed record fields are nulled; leveltype, flag, type and isdeleted keep
        /// their values. A null Record makes this a no-op, so calling it twice is harmless. Any
        /// exception is swallowed without logging.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (Record != null)
                {
                    Record.alias = null;
                    Record.brand = null;
                    Record.byheadimage = null;
                    Record.chatroom = null;
                    Record.description = null;
                    Record.encodename = null;
                    Record.localcontact = null;
                    Record.name = null;
                    Record.othercontact = null;
                    Record.profile = null;
                    Record.remarkcontact = null;
                    Record.social = null;
                    Record.username = null;
                    Record.wechatheadimages = null;
                    Record.wechatid = null;

                    // Once Record is null, every property above that reads Record fails, so the
                    // item must not be used after Dispose.
                    Record = null;
                }
            }
            catch
            {
            }
        }
    }
}
