using System.Runtime.Serialization;

namespace DataModel.ResponseModel
{
    /// <summary>
    /// 房间信息
    /// </summary>
    [DataContract]
    public class Res_RoomInfo : ResponseModelBase
    {
        /// <summary>
        /// 数据
        /// </summary>
        [DataMember(Name = "data")]
        public RoomDetailInfo Data { get; set; }
    }
}
