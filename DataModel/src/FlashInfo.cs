/*
 * Describes a room's video stream settings; the Servers, VideoLevels and Cdns setters each pass
 * the new value through Convertor.Base64Decode and write the result with Log.Output.
 */
using System.Runtime.Serialization;
using CylaLor;

namespace DataModel
{
    /// <summary>
    /// 视频流
    /// </summary>
    [DataContract]
    public class FlashInfo : ModelBase
    {
        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        public string servers;

        /// <summary>
        /// 地址
        /// </summary>
        private string videoLevels;

        /// <summary>
        /// 地址
        /// </summary>
        private string cdns;

        /// <summary>
        /// 地址
        /// </summary>
        public string Servers
        {
            get
            {
                return this.servers;
            }
            // DataMember sits on the servers field, not on this property, so a serializer that
            // honors it fills the field directly and this logging setter runs only on assignments
            // made in code.
            set
            {
                servers = value;
                // The stored value stays as received; only the logged copy goes through
                // Base64Decode.
                Log.Output("Servers: " + Convertor.Base64Decode(servers));
            }
        }

        /// <summary>
        /// Members without a Name keep their C# name as the serialized key, for example
        /// "NetToolUrl".
        /// </summary>
        [DataMember]
        public string NetToolUrl { get; set; }

        [DataMember]
        public string VideoUrl { get; set; }

        [DataMember]
        public string VideoId { get; set; }

        [DataMember]
        public string UseDIReview { get; set; }

        /// <summary>
        /// Here DataMember is on the property itself, so deserializing calls this setter and logs
        /// the value; Cdns works the same way.
        /// </summary>
        [DataMember]
        public string VideoLevels
        {
            get
            {
                return this.videoLevels;
            }
            set
            {
                videoLevels = value;
                Log.Output("VideoLevels: " + Convertor.Base64Decode(videoLevels));
            }
        }

        [DataMember]
        public string Cdns
        {
            get
            {
                return this.cdns;
            }
            set
            {
                cdns = value;
                Log.Output("Cdns: " + Convertor.Base64Decode(cdns));
            }
        }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string RoomId { get; set; }

        [DataMember]
        public string ComLayer { get; set; }

        [DataMember]
        public string VideoTitle { get; set; }

        [DataMember]
        public string WebHost { get; set; }

        [DataMember]
        public string VideoType { get; set; }

        [DataMember]
        public int LogoPos { get; set; }

    }
}
