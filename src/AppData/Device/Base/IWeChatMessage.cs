using System.Collections.Generic;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Device.WeChat;

namespace ZALRELIN.AppData.Device.Base
{
    /// <summary>
    /// A message store that can be opened read-only. Update and clear members may do nothing and
    /// return 0.
    /// </summary>
    public interface  IWeChatMessage:IDataStore
    {
        int GetWeChatMsgTotalCount();
        int GetWeChatChatCount();
        int GetWeChatChatMsgCount(string wechatid);
        /// <summary>
        /// Implementations may ignore chatid and return the store-wide maximum.
        /// </summary>
        int GetMaxLocalId(string chatid);
        IList<BaseWeChatChatRecord> GetItems();
        IList<BaseWeChatAttachmentRecord> GetAttachments();
        int UpdateItem(BaseWeChatMessageThreadItem<BaseWeChatChatRecord> item);

    }

}
