/*
 * Shapes the live-room list response: "data" holds a LiveList with a count under "ctn" and the
 * rooms under "rooms".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DataModel.ResponseModel
{
    /// <summary>
    /// 直播视频列表
    /// </summary>
    [DataContract]
    public class Res_LiveList : ResponseModelBase
    {
        /// <summary>
        /// 数据
        /// </summary>
        [DataMember(Name = "data")]
        public LiveList Data { get; set; }
    }

    /// <summary>
    /// Derives from ModelBase, but its auto-properties raise no change events.
    /// </summary>
    public class LiveList : ModelBase
    {
        /// <summary>
        /// 次数
        /// </summary>
        [DataMember(Name = "ctn")]
        public int Ctn {get;set;}

        /// <summary>
        /// 房间列表
        /// </summary>
        [DataMember(Name = "rooms" )] 
        public List<RoomBaseInfo> Rooms { get; set; }
    }
}
