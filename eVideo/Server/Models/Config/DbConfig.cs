namespace eVideo.Server.Models.Config
{
    /// <summary>
    /// 数据库初始化配置（Db.InitializeDb 保存于 Db.DbConfig）。
    /// 数据库文件的位置由 AppPathInfo 决定，目前没有其他可配置项。
    /// </summary>
    public class DbConfig
    {
    }
}
