/*
 * Maps one row of the Series table through SqlSugar and raises change notifications for its
 * editable fields. Image is not stored, and when no image has been chosen it resolves to the
 * cached poster path built from the row's ID. Clone returns a shallow copy.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using eVideo.Data;
using SqlSugar;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 系列（影视库中 GroupName 相同的视频）
    /// </summary>
    [SugarTable("Series")]
    public class Series : ObservableObject
    {
        #region 公开属性
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 名称
        [SugarColumn(ColumnName = "Name", IsNullable = true)]
        public string Name { get; set => SetProperty(ref field, value); }
        // 包含的关键字
        [SugarColumn(ColumnName = "Include", IsNullable = true)]
        public string Include { get; set => SetProperty(ref field, value); }
        // 简介
        [SugarColumn(ColumnName = "Intro", IsNullable = true)]
        public string Intro { get; set => SetProperty(ref field, value); }
        // 我的最爱
        [SugarColumn(ColumnName = "IsLove")]
        public bool IsLove { get; set => SetProperty(ref field, value); }
        // 隐私
        [SugarColumn(ColumnName = "IsPrivate")]
        public bool IsPrivate { get; set => SetProperty(ref field, value); }

        /// <summary>
        /// 海报路径：编辑时选择的图片，未选择时为海报缓存
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string Image
        {
            // Blank or whitespace counts as unset. With ID 7 and nothing chosen the getter returns
            // AppPathInfo.GetSeriesItemPosterPathByID(7), while an unsaved series with ID 0
            // returns the stored value unchanged.
            get => string.IsNullOrWhiteSpace(field) && ID > 0 ? AppPathInfo.GetSeriesItemPosterPathByID(ID) : field;
            set => SetProperty(ref field, value);
        }
        #endregion

        /// <summary>
        /// 复制
        /// </summary>
        public Series Clone()
        {
            return (Series)MemberwiseClone();
        }
    }
}
