using SqlSugar;

namespace eVideo.Server.Models.BaseInfo
{
    /// <summary>
    /// 基础信息库（BaseInfo.db）中的城市与州/省：英文名、中文名
    /// </summary>
    [SugarTable("City")]
    public class City
    {
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 城市英文名（小写）
        [SugarColumn(ColumnName = "name", IsNullable = true)]
        public string name { get; set; }
        // 州/省英文名
        [SugarColumn(ColumnName = "state", IsNullable = true)]
        public string state { get; set; }
        // 城市中文名
        [SugarColumn(ColumnName = "cn_name", IsNullable = true)]
        public string cn_name { get; set; }
        // 州/省中文名
        [SugarColumn(ColumnName = "cn_state", IsNullable = true)]
        public string cn_state { get; set; }
    }
}
