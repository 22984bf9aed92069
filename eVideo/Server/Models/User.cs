using SqlSugar;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 用户（保存隐私锁密码）
    /// </summary>
    [SugarTable("User")]
    public class User
    {
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 密码（MD5）
        [SugarColumn(ColumnName = "Password", IsNullable = true)]
        public string Password { get; set; }
    }
}
