using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// 推荐数据项
    /// </summary>
    [DataContract]
    public class RecommendItem : ModelBase
    {
        /// <summary>
        /// 标识
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [DataMember]
        public string title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get { return this.title; } set { title = value; NotifyPropertyChanged(() => Title); } }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMember]
        public string RType { get; set; }

        /// <summary>
        /// 直播
        /// </summary>
        [DataMember]
        public string RoomIds { get; set; }

        /// <summary>
        /// 游戏Id
        /// </summary>
        [DataMember]
        public string GameIds { get; set; }

        /// <summary>
        /// 个数
        /// </summary>
        [DataMember]
        public string Nums { get; set; }

        /// <summary>
        /// 权重
        /// </summary>
        [DataMember]
        public string Weight { get; set; }

        /// <summary>
        /// 链接
        /// </summary>
        [DataMember]
        public string MoreUrl { get; set; }

        /// <summary>
        /// 主播信息
        /// </summary>
        [DataMember]
        public List<AnchorBaseInfo> Anchors { get; set; }

        /// <summary>
        /// 房间信息
        /// </summary>
        [DataMember]
        public List<RoomBaseInfo> lists;
        /// <summary>
        /// 房间信息
        /// </summary>
        public List<RoomBaseInfo> Lists 
        { 
            get 
            { 
                return this.lists; 
            }
            // The serializer fills the lists field directly, and likewise the title field, so
            // neither setter runs and no change is raised on load. Only assignments from code
            // notify.
            set 
            { 
                lists = value; 
                // Raised even when the same list is assigned again. Items added to the list are
                // never reported, since List<T> raises no events.
                NotifyPropertyChanged(() => Lists);
            }
        }

    }

    
}
