/*
 * Maps one TV show to a row of the TvShowInfo table through SqlSugar, with an auto-increment ID as
 * primary key and nullable text and count columns. The Seasons collection is stored as JSON in a
 * single Text column instead of in a table of its own. Deriving from ObservableObject gives the
 * type the MVVM change-notification base.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using eVideo.Server.Models.Json;
using SqlSugar;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;


namespace eVideo.Server.Models
{
    /// <summary>
    /// The strings default to empty and Seasons to an empty collection, so a newly constructed
    /// instance has no null members before it is saved or loaded.
    /// </summary>
    [SugarTable("TvShowInfo")]
    public class TvShowInfo : ObservableObject
    {
        #region 公开属性
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 主ID
        [SugarColumn(ColumnName = "MainID")]
        public int MainId { get; set; }
        // 标题
        [SugarColumn(ColumnName = "Title", IsNullable = true)]
        public string Title { get; set; } = string.Empty;
        // 海报路径
        [SugarColumn(ColumnName = "Poster", IsNullable = true)]
        public string Poster { get; set; } = string.Empty;
        // 本地路径
        [SugarColumn(ColumnName = "FolderPath", IsNullable = true)]
        public string FolderPath { get; set; } = string.Empty;
        // 季数
        [SugarColumn(ColumnName = "SeasonCount", IsNullable = true)]
        public int SeasonCount { get; set; }
        // 季结构体
        [SugarColumn(ColumnName = "Seasons", ColumnDataType = "Text", IsJson = true, IsNullable = true)]
        public ObservableCollection<Season> Seasons { get; set; } = new();

        /// <summary>
        /// 视频文件夹最后写时间
        /// </summary>
        [SugarColumn(ColumnName = "FolderLastWriteTime", IsNullable = true)]
        public string FolderLastWriteTime { get; set; } = string.Empty;
        #endregion
    }
}
