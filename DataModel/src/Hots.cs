using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// 加密Rank名字
    /// </summary>
    [DataContract]
    public class Hots : ModelBase
    {
        /// <summary>
        /// 排名
        /// </summary>
        [DataMember]
        public string Name { get; set; } 

        /// <summary>
        /// 0=未排名直播 数字为排名
        /// </summary>
        [DataMember]
        public string Level { get; set; } 

        /// <summary>
        /// 主播/赛区，未战斗的主播/赛区为0
        /// </summary>
        [DataMember]
        public string Fight { get; set; } 

        /// <summary>
        /// 本级开始积分
        /// </summary>
        [DataMember]
        public string NowLevelStart { get; set; } 

        /// <summary>
        /// 距下一级积分
        /// </summary>
        [DataMember]
        public string NextLevelFight { get; set; } 

    }
}
