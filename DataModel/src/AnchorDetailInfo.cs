using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// 主播详情数据
    /// </summary>
    [DataContract]
    public class AnchorDetailInfo : AnchorBaseInfo
    {
        /// <summary>
        /// 头像
        /// </summary>
        [DataMember(Name = "avatar")]
        public string Avatar { get { return this.avatar; } set { value += "-big"; if (this.avatar != value) { this.avatar = value; this.NotifyPropertyChanged("Avatar"); } } }
        /// <summary>
        /// Holds the value with "-big" already appended. The suffix is added before the comparison,
        /// so setting the same raw value twice notifies once. Null becomes "-big", and writing
        /// Avatar back to itself appends again, e.g. "a-big" becomes "a-big-big".
        /// </summary>
        public string avatar;

        /// <summary>
        /// 标签
        /// </summary>
        [DataMember]
        public DocTag DocTag { get; set; }

        /// <summary>
        /// 游戏名称
        /// </summary>
        [DataMember]
        public string GameName { get; set; }

        /// <summary>
        /// 游戏地址
        /// </summary>
        [DataMember]
        public string GameUrl { get; set; }

        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 视频标识
        /// </summary>
        [DataMember]
        public string Spic { get; set; }

        /// <summary>
        /// 状态  2=开播 4=关闭
        /// </summary>
        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// 房间标题
        /// </summary>
        [DataMember]
        public string Title { get; set; }

        /// <summary>
        /// 种类 
        /// </summary>
        [DataMember]
        public string Type { get; set; }
    }
}
