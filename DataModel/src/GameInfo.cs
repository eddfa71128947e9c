using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// 游戏信息
    /// </summary>
    public class GameInfo : ModelBase
    {
        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 游戏名
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Key
        /// </summary>
        [DataMember]
        public string GameKey { get; set; }

        /// <summary>
        /// 封面
        /// </summary>
        [DataMember]
        public string Spic { get; set; }

        /// <summary>
        /// 背景
        /// </summary>
        [DataMember]
        public string Bpic { get; set; }

        /// <summary>
        /// Icon
        /// </summary>
        [DataMember]
        public string Icon { get; set; }

        /// <summary>
        /// 观看数
        /// </summary>
        [DataMember]
        public string Watchs { get; set; }

        /// <summary>
        /// 权重
        /// </summary>
        [DataMember]
        public string Weight { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// 链接
        /// </summary>
        [DataMember]
        public string Url { get; set; }

    }
}
