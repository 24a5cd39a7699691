/*
 * IWeChatContactItem joins the generic data item to the contact property set and adds a read-only
 * deleted flag. IWeChatContactItemProperty lists the contact fields, including the raw database
 * blobs, that BaseWeChatContactItem maps one by one onto its record.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.Common;



namespace ZALRELIN.AppData.Device.Base
{
    public interface IWeChatContactItem:IDataItem, IWeChatContactItemProperty
    {
        bool IsDeleted { get; }
    }
    public interface IWeChatContactItemProperty
    { 

        string WeChatId { get; set; }

        string UserName { get;  set; }



        string Alias { get; set; }

        /// <summary>
        /// Read-only; implementers only expose the stored description.
        /// </summary>
        string Description { get;  }



        /// <summary>
        /// An integer level, separate from the contact category.
        /// </summary>
        int Type { get; set; }
   
        int CertificationFlag { get; set; }

        string EncodeUserName { get; set; }

        /// <summary>
        /// 本地联系人
        /// </summary>
        byte[] DBContactLocal { get; set; }
        /// <summary>
        /// 其他联系人,软件定义，不用分析
        /// </summary>
        byte[] DBContactOther { get; set; }
        /// <summary>
        /// 备注信息
        /// </summary>

        byte[] DBContactRemark { get; set; }
        /// <summary>
        /// 头图信息
        /// </summary>
        byte[] DBContactHeadImage { get; set; }

        /// <summary>
        /// Avatar strings for output, unlike the raw blob in DBContactHeadImage.
        /// </summary>
        string[] ContactHeadImage { get; set; }

        /// <summary>
        /// 基本信息
        /// </summary>
        byte[] DBContactProfile { get; set; }
        /// <summary>
        /// 认证与社交信息
        /// </summary>
        byte[] DBContactSocial { get; set; }
        /// <summary>
        /// 群与多用户联系人
        /// </summary>
        byte[] DBContactChatRoom { get; set; }
        /// <summary>
        /// 企业微信联系人
        /// </summary>
        byte[] DBContactBrand { get; set; }
    }
}
