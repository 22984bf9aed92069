using SqlSugar;

namespace eVideo.Server.Models.BaseInfo
{
    /// <summary>
    /// 基础信息库（BaseInfo.db）中的ISO 3166 国家/地区：两位字母代码、英文名、简体中文名
    /// </summary>
    [SugarTable("ISO3166")]
    public class ISO3166
    {
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 两位字母代码
        [SugarColumn(ColumnName = "TwoLetterCode", IsNullable = true)]
        public string TwoLetterCode { get; set; }
        // 英文名
        [SugarColumn(ColumnName = "Name", IsNullable = true)]
        public string Name { get; set; }
        // 简体中文名
        [SugarColumn(ColumnName = "SimplifiedChineseName", IsNullable = true)]
        public string SimplifiedChineseName { get; set; }
    }
}
