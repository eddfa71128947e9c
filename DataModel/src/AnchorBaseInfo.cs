/*
 * Carries an anchor's nickname and address; setting NickName raises a change notification only
 * when the new value differs from the stored one.
 */
using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// 主播基本数据
    /// </summary>
    [DataContract]
    public class AnchorBaseInfo : ModelBase
    {
        /// <summary>
        /// 昵称
        /// </summary>
        [DataMember(Name = "nickname")]
        public string NickName { get { return this.nickName; } set { if (this.nickName != value) { this.nickName = value; this.NotifyPropertyChanged("NickName"); } } }
        /// <summary>
        /// Writing this public field directly skips that notification.
        /// </summary>
        public string nickName;

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        public string Url { get; set; }
    }
}
