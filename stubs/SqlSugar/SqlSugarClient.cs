// 替身 / stand-in for the SqlSugar package (assembly SqlSugar, namespace SqlSugar):
// the client, its Ado / DbMaintenance / EntityMaintenance / CodeFirst parts.
namespace SqlSugar;

/// <summary>数据库客户端（SQLite）；可跨线程使用</summary>
public class SqlSugarClient : IDisposable
{
    public SqlSugarClient(ConnectionConfig config)
    {
        CurrentConnectionConfig = config ?? throw new ArgumentNullException(nameof(config));
        // Only the connection string is read, and the file is always opened as SQLite; SqlSugar
        // instead chooses its database provider from the config's DbType.
        Database = SugarDatabase.Get(config.ConnectionString);
        Ado = new AdoProvider(this);
        DbMaintenance = new DbMaintenanceProvider(this);
        EntityMaintenance = new EntityMaintenance();
        CodeFirst = new CodeFirstProvider(this);
    }

    public SqlSugarClient(ConnectionConfig config, Action<SqlSugarClient> configAction) : this(config) => configAction?.Invoke(this);

    internal SugarDatabase Database { get; }
    public ConnectionConfig CurrentConnectionConfig { get; }
    public AdoProvider Ado { get; }
    public DbMaintenanceProvider DbMaintenance { get; }
    public EntityMaintenance EntityMaintenance { get; }
    public CodeFirstProvider CodeFirst { get; }

    public ISugarQueryable<T> Queryable<T>() => new SugarQueryable<T>(this);
    public IInsertable<T> Insertable<T>(T insertObj) => new SugarInsertable<T>(this, insertObj);
    public IUpdateable<T> Updateable<T>() => new SugarUpdateable<T>(this, []);
    public IUpdateable<T> Updateable<T>(T updateObj) => new SugarUpdateable<T>(this, [updateObj]);
    public IUpdateable<T> Updateable<T>(List<T> updateObjs) => new SugarUpdateable<T>(this, updateObjs);
    public IDeleteable<T> Deleteable<T>() => new SugarDeleteable<T>(this, default, false);
    public IDeleteable<T> Deleteable<T>(T deleteObj) => new SugarDeleteable<T>(this, deleteObj, true);
    public IStorageable<T> Storageable<T>(T data) => new SugarStorageable<T>(this, data);

    /// <summary>开始事务（此数据库文件上的所有语句都进入该事务，直到 CommitTran/RollbackTran）</summary>
    public void BeginTran() => Database.BeginTran();
    public void CommitTran() => Database.CommitTran();
    public void RollbackTran() => Database.RollbackTran();

    /// <summary>关闭连接，释放数据库文件（下次使用时自动重新打开）</summary>
    public void Close() => Database.Close();
    public void Dispose() => Database.Close();

    /// <summary>读表：按 SQL 条件（及 lambda 条件的预筛选）取行（带 rowid），再按 lambda 条件在内存中过滤</summary>
    internal List<(long RowId, T Entity)> Load<T>(EntityInfo info, SqlWhere sql, LambdaWhere<T> lambdas)
    {
        var where = sql.Copy();
        lambdas.Prefilter(where, info);
        var rows = Database.Query($"SELECT rowid AS \"__rowid\", * FROM \"{info.DbTableName}\"{where.Clause}", where.Parameters);
        var list = new List<(long, T)>(rows.Count);
        foreach (var row in rows)
        {
            var entity = (T)info.Create(row);
            if (lambdas.Test(entity)) list.Add((Convert.ToInt64(row["__rowid"]), entity));
        }
        return list;
    }
}

/// <summary>与 SqlSugarClient 相同（真包里为线程安全的单例客户端）</summary>
public class SqlSugarScope : SqlSugarClient
{
    public SqlSugarScope(ConnectionConfig config) : base(config) { }
    public SqlSugarScope(ConnectionConfig config, Action<SqlSugarClient> configAction) : base(config, configAction) { }
}

/// <summary>原生 SQL</summary>
public class AdoProvider
{
    private readonly SqlSugarClient _client;
    internal AdoProvider(SqlSugarClient client) => _client = client;

    /// <summary>执行查询；结果列按数据库列名（SugarColumn.ColumnName）或属性名填入实体</summary>
    public List<T> SqlQuery<T>(string sql, params SugarParameter[] parameters)
    {
        var rows = _client.Database.Query(sql, SqlWhere.Pairs(parameters));
        if (Values.IsScalar(typeof(T)))
            return rows.Select(r => (T)Values.ChangeType(r.Values.FirstOrDefault(), typeof(T))).ToList();
        var info = EntityInfo.Of(typeof(T));
        return rows.Select(r => (T)info.Create(r)).ToList();
    }

    /// <summary>执行命令（含 VACUUM），返回受影响行数</summary>
    public int ExecuteCommand(string sql, params SugarParameter[] parameters) =>
        _client.Database.Execute(sql, SqlWhere.Pairs(parameters));
}

/// <summary>表维护</summary>
public class DbMaintenanceProvider
{
    private readonly SqlSugarClient _client;
    internal DbMaintenanceProvider(SqlSugarClient client) => _client = client;

    public bool DropTable(string tableName)
    {
        _client.Database.Execute($"DROP TABLE IF EXISTS \"{tableName}\"");
        return true;
    }
}

/// <summary>实体信息</summary>
public class EntityMaintenance
{
    public string GetTableName<T>() => EntityInfo.Of(typeof(T)).DbTableName;
    public EntityInfo GetEntityInfo<T>() => EntityInfo.Of(typeof(T));
}

/// <summary>按实体建表：表不存在则创建，已存在则补上缺少的列</summary>
public class CodeFirstProvider
{
    private readonly SqlSugarClient _client;
    internal CodeFirstProvider(SqlSugarClient client) => _client = client;

    public void InitTables(params Type[] entityTypes)
    {
        var db = _client.Database;
        foreach (var info in entityTypes.Select(EntityInfo.Of))
        {
            var existing = db.Query($"PRAGMA table_info(\"{info.DbTableName}\")")
                .Select(r => Convert.ToString(r["name"])).ToHashSet(StringComparer.OrdinalIgnoreCase);
            if (existing.Count == 0)
                db.Execute($"CREATE TABLE IF NOT EXISTS \"{info.DbTableName}\" ({string.Join(", ", info.Columns.Select(c => c.Ddl(true)))})");
            else
                foreach (var c in info.Columns.Where(c => !existing.Contains(c.Name)))
                    db.Execute($"ALTER TABLE \"{info.DbTableName}\" ADD COLUMN {c.Ddl(false)}");
        }
    }
}
