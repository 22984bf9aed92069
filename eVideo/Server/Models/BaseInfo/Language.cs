using SqlSugar;

namespace eVideo.Server.Models.BaseInfo
{
    /// <summary>
    /// 基础信息库（BaseInfo.db）中的语言：英文名、本地名、中文名
    /// </summary>
    [SugarTable("Language")]
    public class Language
    {
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 英文名
        [SugarColumn(ColumnName = "En", IsNullable = true)]
        public string En { get; set; }
        // 本地名
        [SugarColumn(ColumnName = "Original", IsNullable = true)]
        public string Original { get; set; }
        // 中文名
        [SugarColumn(ColumnName = "Cn", IsNullable = true)]
        public string Cn { get; set; }
    }
}
