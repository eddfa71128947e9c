/*
 * Holds one room's listing data and turns some raw values into display values: Gender sets the two
 * Visibility properties, Avatar appends "-big", and Online becomes a 万-scaled count. Most display
 * properties raise PropertyChanged through ModelBase, which queues the event on the main thread.
 */
using System;
using System.Runtime.Serialization;
using Windows.UI.Xaml;

namespace DataModel
{
    /// <summary>
    /// 房间基本信息
    /// </summary>
    [DataContract]
    public class RoomBaseInfo : ModelBase
    {
        /// <summary>
        /// 视频标识
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 用户标识
        /// </summary>
        [DataMember]
        public string Uid { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        [DataMember]
        private string nickName;
        /// <summary>
        /// DataMember sits on the private nickName field, so a deserializer writes the field under
        /// the key "nickName" and no notification fires; Title, Spic and Bpic follow the same
        /// pattern.
        /// </summary>
        public string NickName { get { return this.nickName; } set { nickName = value; NotifyPropertyChanged(() => NickName); } }

        /// <summary>
        /// 性别
        /// </summary>
        [DataMember(Name = "gender")]
        public string Gender 
        { 
            get { return this.gender; }
            set 
            { 
                // Gender itself raises no PropertyChanged; bindings learn of the change only
                // through BoyVisibility and GirlVisibility.
                gender = value;
                // Only the exact string "1" makes GirlVisibility Visible; any other value,
                // including null or "2", makes BoyVisibility Visible instead.
                if (gender == "1")
                {
                    BoyVisibility = Visibility.Collapsed;
                    GirlVisibility = Visibility.Visible;
                }
                else
                {
                    BoyVisibility = Visibility.Visible;
                    GirlVisibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Plain field with no DataMember; the value arrives under "gender" through the property
        /// setter.
        /// </summary>
        string gender;

        /// <summary>
        /// Both visibilities start Collapsed, so neither shows until Gender has been set once.
        /// </summary>
        private Visibility boyVisibility = Visibility.Collapsed;
        public Visibility BoyVisibility
        {
            get { return this.boyVisibility; }
            set
            {
                boyVisibility = value;
                // A string name is used here, so renaming the property needs this literal changed
                // too.
                NotifyPropertyChanged("BoyVisibility");
            }
        }

        private Visibility girlVisibility = Visibility.Collapsed;
        public Visibility GirlVisibility
        {
            get { return this.girlVisibility; }
            set
            {
                girlVisibility = value;
                NotifyPropertyChanged("GirlVisibility");
            }
        }

        /// <summary>
        /// 头像
        /// </summary>
        private string avatar;
        /// <summary>
        /// Every set appends "-big", so "a.jpg" is stored as "a.jpg-big", null becomes "-big", and
        /// assigning Avatar back to itself gives "a.jpg-big-big".
        /// </summary>
        [DataMember]
        public string Avatar { get { return this.avatar; } set { avatar = value + "-big"; NotifyPropertyChanged("Avatar"); } }

        /// <summary>
        /// 主播唯一标示Code
        /// </summary>
        [DataMember]
        public string Code { get; set; }

        /// <summary>
        /// 个性域名
        /// </summary>
        [DataMember]
        public string Domain { get; set; }

        /// <summary>
        /// 个性域名
        /// </summary>
        [DataMember]
        public string Url { get; set; }

        /// <summary>
        /// 主播头衔
        /// </summary>
        [DataMember]
        private string title;
        public string Title { get { return this.title; } set { title = value; NotifyPropertyChanged(() => Title); } }

        /// <summary>
        /// 游戏Id
        /// </summary>
        [DataMember]
        public string GameId { get; set; }

        /// <summary>
        /// 封面
        /// </summary>
        [DataMember]
        private string spic;
        /// <summary>
        /// Spic and Bpic store the value as given, with no suffix added as Avatar does.
        /// </summary>
        public string Spic { get { return this.spic; } set { spic = value; NotifyPropertyChanged(() => Spic); } }

        /// <summary>
        /// 大图
        /// </summary>
        [DataMember]
        private string bpic;
        public string Bpic { get { return this.bpic; } set { bpic = value; NotifyPropertyChanged(() => Bpic); } }

        /// <summary>
        /// 标签
        /// </summary>
        [DataMember]
        public string Template { get; set; }

        /// <summary>
        /// 关注数   在线数跟这个一样
        /// </summary>
        [DataMember(Name = "online")]
        public string Online
        {
            get { return this.online; }
            // The "online" key feeds this setter, so the formatting runs during deserialization as
            // well as on assignment.
            set 
            {
                // If value does not parse as an int (null, empty, text or out of range), nums
                // stays 0 and the stored text is "0".
                int nums;
                double wansNums = 0;
                if (Int32.TryParse(value, out nums))
                    wansNums = nums / 10000.0;
                // Counts of 10000 and up are shown in 万 with two rounded decimals in the current
                // culture, so 12345 gives "1.23万" and 150000 gives "15.00万"; smaller or negative
                // counts keep their digits, as in "9999".
                if (wansNums >= 1)
                    this.online = wansNums.ToString("F2") + "万";
                else
                    this.online = nums + "";
                // Raised even when the new text equals the old.
                NotifyPropertyChanged(() => Online);
            }
        }
        /// <summary>
        /// Holds the formatted text, never the raw number, so the original count cannot be read
        /// back from Online.
        /// </summary>
        private string online;

        /// <summary>
        /// 直播状态 0=未直播 2=直播
        /// </summary>
        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// 类似于斗鱼vip等级 目前最高15级
        /// </summary>
        [DataMember]
        public string Level { get; set; }

        /// <summary>
        /// 直播时长 时间戳格式
        /// </summary>
        [DataMember]
        public string LiveTime { get; set; }

        /// <summary>
        /// 0=普通用户 1=vip用户  2=管理员
        /// </summary>
        [DataMember]
        public string UserGroup { get; set; }

        /// <summary>
        /// 是否允许录制 1=是 0=否
        /// </summary>
        [DataMember]
        public string AllowRecord { get; set; }

        /// <summary>
        /// 是否允许视频 1=是 0=否
        /// </summary>
        [DataMember]
        public string AllowVideo { get; set; }

        /// <summary>
        /// 主播推流地址
        /// </summary>
        [DataMember]
        public string PublishUrl { get; set; }

        /// <summary>
        /// 主播的文件流Id  键值对 具体值在AnchorAttr中
        /// </summary>
        [DataMember]
        public string VideoId { get; set; }

        /// <summary>
        /// 是否允许聊天  0，1  1可以聊天  0不可以
        /// </summary>
        [DataMember]
        public string ChatStatus { get; set; }

        /// <summary>
        /// 公告
        /// </summary>
        [DataMember]
        public string RoomNotices { get; set; }

        /// <summary>
        /// 房间封面
        /// </summary>
        [DataMember]
        public string RoomCover { get; set; }

        /// <summary>
        /// 房间封面的类型 自己上传的还是系统的
        /// </summary>
        [DataMember]
        public string RoomCoverType { get; set; }

        /// <summary>
        /// 主播开播时间
        /// </summary>
        [DataMember]
        public string AddTime { get; set; }

        /// <summary>
        /// 游戏名称
        /// </summary>
        [DataMember]
        public string GameName { get; set; }

        /// <summary>
        /// 游戏地址
        /// </summary>
        [DataMember]
        public string GameUrl { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        [DataMember]
        public string GameIcon { get; set; }

        /// <summary>
        /// 播放视频流
        /// </summary>
        [DataMember]
        public FlashInfo Flashvars { get; set; }

    }
}
