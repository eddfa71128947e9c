using System.Runtime.Serialization;

namespace DataModel.ResponseModel
{
    /// <summary>
    /// 接口请求数据模型的基类
    /// </summary>
    [DataContract]
    public abstract class ResponseModelBase
    {
        /// <summary>
        /// 错误恢写
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// 错误码 == 0为成功 
        /// </summary>
        [DataMember]
        public int Code { get; set; }

    }
}
