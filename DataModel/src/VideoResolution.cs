using System;

namespace DataModel
{
    /// <summary>
    /// 视频分辨率
    /// </summary>
    public class VideoResolution
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// URl地址
        /// </summary>
        public Uri Uri { get; set; }

        /// <summary>
        /// BandWidth
        /// </summary>
        public int BandWidth { get; set; }

        /// <summary>
        /// ProgramId
        /// </summary>
        public string ProgramId { get; set; }
    }
}
