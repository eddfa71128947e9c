using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DataModel.ResponseModel
{
    /// <summary>
    /// 推荐Response数据
    /// </summary>
    [DataContract]
    public class Res_Recommend : ResponseModelBase
    {
        /// <summary>
        /// 数据
        /// </summary>
        [DataMember(Name = "data")]
        public List<RecommendItem> Data { get; set; }
    }
}
