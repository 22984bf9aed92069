using SqlSugar;

namespace eVideo.Server.Models.BaseInfo
{
    /// <summary>
    /// 基础信息库（BaseInfo.db）中的国家/地区代码：代码、英文名、中文名
    /// </summary>
    [SugarTable("CountryCode")]
    public class CountryCode
    {
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 代码（ISO 3166 两位字母）
        [SugarColumn(ColumnName = "Code", IsNullable = true)]
        public string Code { get; set; }
        // 英文名
        [SugarColumn(ColumnName = "En", IsNullable = true)]
        public string En { get; set; }
        // 中文名
        [SugarColumn(ColumnName = "Cn", IsNullable = true)]
        public string Cn { get; set; }
    }
}
