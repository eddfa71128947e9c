/*
 * Holds a tag's duration, gender and counts; the count read from the "online" key is stored as
 * display text, not as a number.
 */
using System;
using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// 标签
    /// </summary>
    [DataContract]
    public class DocTag : ModelBase
    {
        /// <summary>
        /// 时长
        /// </summary>
        [DataMember]
        public string Duration { get; set; }

        /// <summary>
        /// 关注数
        /// </summary>
        [DataMember(Name = "online")]
        public string Follows
        {
            get { return this.follows; }
            set
            {
                int nums;
                double wansNums = 0;
                // A value that does not parse leaves nums at 0, so null or text is stored as "0".
                if (Int32.TryParse(value, out nums))
                    wansNums = nums / 10000.0;
                // Counts of 10000 or more show in units of 万 with two decimals, so 25000 gives
                // "2.50万", while 9999 stays "9999".
                if (wansNums >= 1)
                    this.follows = wansNums.ToString("F2") + "万";
                else
                    this.follows = nums + "";
                NotifyPropertyChanged(() => Follows);
            }
        }
        public string follows;

        /// <summary>
        /// 性别
        /// </summary>
        [DataMember]
        public string Gender { get; set; }

        /// <summary>
        /// 在线
        /// </summary>
        [DataMember]
        public string Online {get;set;}
    }
}
