using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DataModel.ResponseModel
{
    /// <summary>
    /// 游戏列表
    /// </summary>
    [DataContract]
    public class Res_GameList : ResponseModelBase
    {
        /// <summary>
        /// 数据
        /// </summary>
        [DataMember]
        public GameList Data { get; set; }

    }

    /// <summary>
    /// No Name is given, so the keys are Cnt and Games exactly as written, and Data keeps its
    /// upper-case name too.
    /// </summary>
    public class GameList
    {
        /// <summary>
        /// 获取个数
        /// </summary>        
        [DataMember]
        public int Cnt { get; set; }

        /// <summary>
        /// 游戏
        /// </summary>
        [DataMember]
        public List<GameInfo> Games { get; set; }
    }
}
