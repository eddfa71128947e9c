using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// 权限
    /// </summary>
    [DataContract]
    public class Permission : ModelBase
    {
        /// <summary>
        /// 权限 FANS:关注斗圈获取;Guess竞猜主播获取;Replay回放观看获取;Multi多路画面;Shift视频清晰度
        /// 允许显示斗圈 FANS
        /// </summary>
        [DataMember] 
        public bool Fans { get; set; } 

        /// <summary>
        /// 竞猜
        /// </summary>
        [DataMember]
        public bool Guess { get; set; } 

        /// <summary>
        /// 回放
        /// </summary>
        [DataMember]
        public bool Replay { get; set; } 

        /// <summary>
        /// 多路画面
        /// </summary>
        [DataMember]
        public bool Multi { get; set; } 

        /// <summary>
        /// 视频清晰度
        /// </summary>
        [DataMember]
        public bool Shift { get; set; } 

        /// <summary>
        /// 视频
        /// </summary>
        [DataMember]
        public bool Video { get; set; } 
    }
}
