using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// 主播属性
    /// </summary>
    [DataContract]
    public class AnchorAttribute : ModelBase
    {
        /// <summary>
        /// 排名
        /// </summary>
        [DataMember]
        public Hots hots { get; set; } 
    }
}
