/*
 * Plain data for one message, filled from query rows by the Android readers. des holds the
 * direction after the readers' conversion, and attachmentRecord links to the attachment when there
 * is one.
 */
using System;
using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Device.Base;
namespace ZALRELIN.AppData.Device.Base
{
    /// <summary>
    /// 消息内容表
    /// </summary>
    public class BaseWeChatMsgRecord : DataRecord
    {
        public string chatid; //关联到好友表

        public int tableid;
        public int localid;
        public Int64 serverid;
        /// <summary>
        /// Set from the stored time after it has been converted to seconds.
        /// </summary>
        public DateTime modifytime;
        public string msg;
        public int status;
        public int imgstatus;
        public int type;
        /// <summary>
        /// 1 or 0 after the readers swap isSend in one-to-one chats. Every chat room message gets
        /// 1.
        /// </summary>
        public int des;

        public string sender; //为微信昵称用
        public string sendername;//发送者微信号，使用发送者名字查找联系人表得到


        public WeChatAttachmentType msgType;

        public string[] sendheadimages;
        public bool isdeleted;
        public BaseWeChatAttachmentRecord attachmentRecord;
        public BaseWeChatMsgRecord()
        { }
    }
}
