namespace eVideo.Server.Models.Extend
{
    /// <summary>
    /// 视频项目上显示的附加信息（评分、分级、清晰度及其颜色），不存入数据库
    /// </summary>
    public class VideoView
    {
        // 评分
        public double Rating { get; set; }
        // 评分颜色
        public string RatingColor { get; set; }
        // 分级（ABCDE）
        public string Grade { get; set; }
        // 分级颜色
        public string GradeColor { get; set; }
        // 清晰度（1080P/4K）
        public string Pixel { get; set; }
        // 清晰度颜色
        public string PixelColor { get; set; }
    }
}
