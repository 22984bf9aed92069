using SqlSugar;

namespace eVideo.Server.Models.BaseInfo
{
    /// <summary>
    /// 基础信息库（BaseInfo.db）中的ISO 639 语言：代码与名称
    /// </summary>
    [SugarTable("ISO639")]
    public class ISO639
    {
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 两位字母代码
        [SugarColumn(ColumnName = "Code", IsNullable = true)]
        public string Code { get; set; }
        // 名称
        [SugarColumn(ColumnName = "Name", IsNullable = true)]
        public string Name { get; set; }
    }
}
