using SqlSugar;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 已执行的数据库升级补丁
    /// </summary>
    [SugarTable("Patch")]
    public class Patch
    {
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 补丁编号（日期，如 20220401）
        [SugarColumn(ColumnName = "KBNumber")]
        public int KBNumber { get; set; }
        // 补丁说明
        [SugarColumn(ColumnName = "KBIntro", IsNullable = true)]
        public string KBIntro { get; set; }
    }
}
