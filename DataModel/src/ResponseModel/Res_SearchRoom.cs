using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DataModel.ResponseModel
{
    /// <summary>
    /// 搜索房间返回结果
    /// </summary>
    [DataContract]
    public class Res_SearchRoom : ResponseModelBase
    {
        /// <summary>
        /// 数据
        /// </summary>
        [DataMember(Name = "data")]
        public List<RoomBaseInfo> Data { get; set; }

        /// <summary>
        /// 总数
        /// </summary>
        [DataMember(Name = "cnt")]
        public int Cnt { get; set; }
    }
}
