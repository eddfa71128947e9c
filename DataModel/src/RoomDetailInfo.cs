/*
 * Extends the room listing with detail-only data: the game background, permissions, anchor
 * attributes and a follower count read from the "follows" key.
 */
using System;
using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// 房间详细信息
    /// </summary>
    [DataContract]
    public class RoomDetailInfo : RoomBaseInfo
    {
        /// <summary>
        /// 游戏大图
        /// </summary>
        [DataMember]
        public string GameBpic{get;set;}

        /// <summary>
        /// VideoID+RoomID Base64==VideoIdKey
        /// </summary>
        [DataMember]
        public string VideoIdKey { get; set; }

        /// <summary>
        /// 权限
        /// </summary>
        [DataMember]
        public Permission Permission { get; set; }

        /// <summary>
        /// 头衔
        /// </summary>
        [DataMember]
        public string FansTitle { get; set; }

        /// <summary>
        /// 主播属性
        /// </summary>
        [DataMember]
        public AnchorAttribute AnchorAttr { get; set; }

        /// <summary>
        /// 关注数   在线数跟这个一样
        /// </summary>
        [DataMember(Name = "follows")]
        public string Follows
        {
            get { return this.follows; }
            set
            {
                int nums;
                double wansNums = 0;
                // Same formatting as RoomBaseInfo.Online: 30000 gives "3.00万", 500 stays "500",
                // and unparsable input gives "0".
                if (Int32.TryParse(value, out nums))
                    wansNums = nums / 10000.0;
                if (wansNums >= 1)
                    this.follows = wansNums.ToString("F2") + "万";
                else
                    this.follows = nums + "";
                // The expression form resolves to the name "Follows" for the event.
                NotifyPropertyChanged(() => Follows);
            }
        }
        /// <summary>
        /// Public and not a DataMember, so assigning it directly bypasses the formatting and the
        /// change notification.
        /// </summary>
        public string follows;
    }
}
