/*
 * Plain contact fields shared by the contact reader and BaseWeChatContactItem. The byte arrays
 * hold raw database blobs, and wechatheadimages holds avatar strings for output.
 */
namespace ZALRELIN.AppData.Device.Base
{
    public class BaseWeChatContactRecord : DataRecord
    {
        public int id; //表唯一id

        /// <summary>
        /// Exposed as the integer Type property, apart from the category kept in type.
        /// </summary>
        public int leveltype;


        public string username;//查询使用的名称

        public string wechatid;//微信版本中为原始微信id

        public string name; //好友的名字

        public string alias;//别名
        public string description;//签名
        public WechatContactType type;

        public string[] wechatheadimages;//对外输出使用

        public int flag;

        public int imgstatus;

        public string encodename;//编码名字
        public byte[] localcontact;
        public byte[] othercontact;

        public byte[] remarkcontact;
        public byte[] byheadimage;
        public byte[] profile;

        public byte[] social;
        public byte[] chatroom;
        public byte[] brand;
        public bool isdeleted;


        public BaseWeChatContactRecord()
        { }
    }
}
