// 替身 / stand-in for the SqlSugar package (assembly SqlSugar, namespace SqlSugar):
// one SQLite connection per database file, shared by every client on that file and every thread.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlSugar;

/// <summary>
/// 一个数据库文件：一条连接、一把锁。每条语句在锁内执行；事务属于这条连接，
/// 事务期间任何线程的语句都在同一事务里执行（不会因跨线程调用而死锁）。
/// </summary>
internal sealed class SugarDatabase
{
    private static readonly Dictionary<string, SugarDatabase> Files = new(StringComparer.OrdinalIgnoreCase);

    private readonly object _sync = new();
    private readonly string _path;
    private SqliteConnection _connection;
    private SqliteTransaction _transaction;
    private int _depth;

    private SugarDatabase(string path) => _path = path;

    /// <summary>"DataSource=文件"（或 Data Source / Filename）或直接的文件路径</summary>
    public static SugarDatabase Get(string connectionString)
    {
        var m = Regex.Match(connectionString ?? "", @"(?:^|;)\s*(?:data\s*source|filename)\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
        var path = Path.GetFullPath((m.Success ? m.Groups[1].Value : connectionString ?? "").Trim().Trim('"'));
        lock (Files)
        {
            // Every client whose connection string resolves to this path gets the same instance,
            // so they share one connection and one transaction; in SqlSugar each SqlSugarClient
            // holds its own connection.
            if (!Files.TryGetValue(path, out var db)) Files[path] = db = new SugarDatabase(path);
            return db;
        }
    }

    private SqliteConnection Connection
    {
        get
        {
            if (_connection != null) return _connection;
            var dir = Path.GetDirectoryName(_path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = _path, Pooling = false }.ToString());
            _connection.Open();
            return _connection;
        }
    }

    private SqliteCommand Command(string sql, IEnumerable<KeyValuePair<string, object>> parameters)
    {
        var cmd = Connection.CreateCommand();
        cmd.CommandText = sql;
        cmd.Transaction = _transaction;
        foreach (var (name, value) in parameters ?? [])
            cmd.Parameters.AddWithValue(name.Length > 0 && "@:$".Contains(name[0]) ? name : "@" + name, Values.ToDb(value));
        return cmd;
    }

    public int Execute(string sql, IEnumerable<KeyValuePair<string, object>> parameters = null)
    {
        lock (_sync)
        {
            using var cmd = Command(sql, parameters);
            return cmd.ExecuteNonQuery();
        }
    }

    public object Scalar(string sql, IEnumerable<KeyValuePair<string, object>> parameters = null)
    {
        lock (_sync)
        {
            using var cmd = Command(sql, parameters);
            return cmd.ExecuteScalar();
        }
    }

    /// <summary>查询为行（列名→值，不分大小写）</summary>
    public List<Dictionary<string, object>> Query(string sql, IEnumerable<KeyValuePair<string, object>> parameters = null)
    {
        lock (_sync)
        {
            using var cmd = Command(sql, parameters);
            using var reader = cmd.ExecuteReader();
            var rows = new List<Dictionary<string, object>>();
            while (reader.Read())
            {
                var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < reader.FieldCount; i++)
                    row.TryAdd(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i));
                rows.Add(row);
            }
            return rows;
        }
    }

    public void BeginTran()
    {
        lock (_sync)
        {
            if (_depth++ == 0) _transaction = Connection.BeginTransaction();
        }
    }

    public void CommitTran()
    {
        lock (_sync)
        {
            if (_depth == 0 || --_depth > 0) return;
            _transaction.Commit();
            _transaction.Dispose();
            _transaction = null;
        }
    }

    /// <summary>回滚；嵌套时只退出一层，由最外层决定</summary>
    public void RollbackTran()
    {
        lock (_sync)
        {
            if (_depth == 0 || --_depth > 0) return;
            _transaction.Rollback();
            _transaction.Dispose();
            _transaction = null;
        }
    }

    /// <summary>多条语句作为一个事务执行（已在事务中时并入）</summary>
    public T Batch<T>(Func<T> work)
    {
        BeginTran();
        try
        {
            var result = work();
            CommitTran();
            return result;
        }
        catch
        {
            RollbackTran();
            throw;
        }
    }

    /// <summary>关闭连接（未提交的事务回滚），释放文件；下次使用时重新打开</summary>
    public void Close()
    {
        lock (_sync)
        {
            _transaction?.Dispose();
            _transaction = null;
            _depth = 0;
            _connection?.Dispose();
            _connection = null;
        }
    }
}
