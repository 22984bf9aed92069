using SqlSugar;

namespace eVideo.Server.Models.BaseInfo
{
    /// <summary>
    /// 基础信息库（BaseInfo.db）中的影视类型：英文名、中文名
    /// </summary>
    [SugarTable("VideoGenre")]
    public class VideoGenre
    {
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 英文名
        [SugarColumn(ColumnName = "en", IsNullable = true)]
        public string en { get; set; }
        // 中文名
        [SugarColumn(ColumnName = "cn", IsNullable = true)]
        public string cn { get; set; }
    }
}
