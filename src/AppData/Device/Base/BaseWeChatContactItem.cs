/*
 * Wraps a BaseWeChatContactRecord as a data item. Each property reads or writes one field of
 * Record directly, with no copying or checks, so changes made through the item land in the record.
 * Several properties are read-only. Property names do not always match the fields: WeChatAccount
 * returns name, Type maps to leveltype, and the lowercase type property returns the contact
 * category.
 */
using System;
using ZALRELIN.AppData.Common;

namespace ZALRELIN.AppData.Device.Base
{
    public class BaseWeChatContactItem<T> : DataItem<T>, IWeChatContactItem, IWeChatContactItemProperty
          where T : BaseWeChatContactRecord, new()
    {
        public BaseWeChatContactItem()
            : base()
        { }
        public BaseWeChatContactItem(T record)
            : base(record)
        { }

        #region DataItem Properties

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        #endregion

        #region For Serialize

        public string WeChatAccount
        {
            // Read-only view of name, which AndroidWeChatContacts fills with the nickname.
            get { return Record.name; }
        }
        public string Alias
        {
            get { return Record.alias; }
            set { Record.alias = value; }
        }
        public string Description
        {
            // Read-only; nothing in the item can set the description.
            get { return Record.description; }
        }
        public WechatContactType type
        {
            // The contact category (room, public or general), which is separate from the integer
            // Type.
            get { return Record.type; }
        }

        public string[] ContactHeadImage
        {
            get { return Record.wechatheadimages; }
            set { Record.wechatheadimages = value; }
        }
        #endregion
        #region IUserInfo Properties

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



        public int Type
        {
            // Maps to leveltype, not to the contact category.
            get { return Record.leveltype; }
            set { Record.leveltype = value; }
        }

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

        public byte[] DBContactLocal
        {
            get { return Record.localcontact; }
            set { Record.localcontact = value; }
        }

        public byte[] DBContactOther
        {
            get { return Record.othercontact; }
            set { Record.othercontact = value; }
        }
        public byte[] DBContactRemark
        {
            get { return Record.remarkcontact; }
            set { Record.remarkcontact = value; }
        }
        public byte[] DBContactHeadImage
        {
            // Raw avatar blob, separate from the string array in ContactHeadImage.
            get { return Record.byheadimage; }
            set { Record.byheadimage = value; }
        }
        public byte[] DBContactProfile
        {
            get { return Record.profile; }
            set { Record.profile = value; }
        }

        public byte[] DBContactSocial
        {
            get { return Record.social; }
            set { Record.social = value; }
        }

        public byte[] DBContactChatRoom
        {
            get { return Record.chatroom; }
            set { Record.chatroom = value; }
        }

        public byte[] DBContactBrand
        {
            get { return Record.brand; }
            set { Record.brand = value; }
        }
        public bool IsDeleted
        {
            // Read-only; the deleted flag can only be set on the record itself.
            get { return Record.isdeleted; }
        }
        #endregion
    }
}
