/*
 * Shapes the anchor search response: matching AnchorDetailInfo items under "data" and a total
 * under "cnt".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DataModel.ResponseModel
{
    /// <summary>
    /// Cnt comes from its own key, not from the length of Data.
    /// </summary>
    [DataContract]
    public class Res_SearchAnchor : ResponseModelBase
    {
        /// <summary>
        /// 数据
        /// </summary>
        [DataMember(Name = "data")]
        public List<AnchorDetailInfo> Data { get; set; }

        /// <summary>
        /// 总数
        /// </summary>
        [DataMember(Name = "cnt")]
        public int Cnt { get; set; }
    }
}
