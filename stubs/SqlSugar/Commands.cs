// 替身 / stand-in for the SqlSugar package (assembly SqlSugar, namespace SqlSugar):
// IUpdateable / IInsertable / IDeleteable / IStorageable. Rows chosen by lambda conditions are matched in memory
// and written back by rowid; entity updates without a condition go by primary key.
using System.Linq.Expressions;

namespace SqlSugar;

/// <summary>更新（各方法修改自身并返回自身）</summary>
public interface IUpdateable<T>
{
    /// <summary>it => it.A == 值 && it.B == it.C：逐行赋值（右边按每行求值）</summary>
    IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns);
    /// <summary>it => new T { A = 值, ... }</summary>
    IUpdateable<T> SetColumns(Expression<Func<T, T>> columns);
    /// <summary>按列名（数据库列名或属性名）赋值</summary>
    IUpdateable<T> SetColumns(string columnName, object value);
    IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, bool>> columns);
    IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, T>> columns);
    /// <summary>只更新这些列：it => new { it.A, B = it.B } 或 it => it.A</summary>
    IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columns);
    IUpdateable<T> UpdateColumnsIF(bool isUpdateColumns, Expression<Func<T, object>> columns);
    IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columns);
    /// <summary>忽略值为 null（及类型默认值）的列</summary>
    IUpdateable<T> IgnoreColumns(bool ignoreAllNullColumns, bool isOffIdentity = false, bool ignoreAllDefaultValue = false);
    IUpdateable<T> IgnoreColumnsIF(bool isIgnore, Expression<Func<T, object>> columns);
    IUpdateable<T> Where(Expression<Func<T, bool>> expression);
    IUpdateable<T> Where(string whereSql, object parameters = null);
    int ExecuteCommand();
}

public interface IInsertable<T>
{
    int ExecuteCommand();
    /// <summary>插入并返回自增主键</summary>
    int ExecuteReturnIdentity();
    /// <summary>插入并返回实体（自增主键已填入）</summary>
    T ExecuteReturnEntity();
}

public interface IDeleteable<T>
{
    IDeleteable<T> Where(Expression<Func<T, bool>> expression);
    /// <summary>没有条件时删除全表；Deleteable(实体) 按主键删除</summary>
    int ExecuteCommand();
}

public interface IStorageable<T>
{
    /// <summary>按主键：存在则更新，否则插入</summary>
    int ExecuteCommand();
}

/// <summary>共用：表信息与按主键定位</summary>
internal abstract class SugarCommand<T>(SqlSugarClient client)
{
    protected readonly SqlSugarClient Client = client;
    protected readonly EntityInfo Info = EntityInfo.Of(typeof(T));
    protected string Table => $"\"{Info.DbTableName}\"";

    protected ColumnMap Key => Info.Key ?? throw new InvalidOperationException($"{Info.EntityName} 没有主键");

    protected int Insert(T entity, bool fillIdentity)
    {
        var cols = Info.Columns.Where(c => !c.IsIdentity).ToList();
        // The statement text is SQLite-only (DEFAULT VALUES, last_insert_rowid), whereas SqlSugar
        // builds its SQL for the configured DbType.
        var sql = cols.Count == 0
            ? $"INSERT INTO {Table} DEFAULT VALUES; SELECT last_insert_rowid();"
            : $"INSERT INTO {Table} ({string.Join(", ", cols.Select(c => $"\"{c.Name}\""))}) VALUES ({string.Join(", ", cols.Select((_, i) => "@p" + i))}); SELECT last_insert_rowid();";
        var id = Convert.ToInt32(Client.Database.Scalar(sql, cols.Select((c, i) => KeyValuePair.Create("@p" + i, c.DbValue(entity)))));
        var identity = Info.Columns.FirstOrDefault(c => c.IsIdentity);
        if (fillIdentity && identity != null) identity.Property.SetValue(entity, Values.ChangeType(id, identity.Property.PropertyType));
        return id;
    }

    /// <summary>UPDATE 表 SET 列... WHERE 条件</summary>
    protected int Update(IEnumerable<(ColumnMap Column, object DbValue)> sets, string where, params KeyValuePair<string, object>[] whereParameters)
    {
        var list = sets.ToList();
        if (list.Count == 0) return 0;
        var ps = list.Select((s, i) => KeyValuePair.Create("@s" + i, s.DbValue)).Concat(whereParameters);
        return Client.Database.Execute(
            $"UPDATE {Table} SET {string.Join(", ", list.Select((s, i) => $"\"{s.Column.Name}\" = @s{i}"))} WHERE {where}", ps);
    }

    protected static KeyValuePair<string, object> P(string name, object value) => KeyValuePair.Create(name, value);
}

internal sealed class SugarUpdateable<T>(SqlSugarClient client, List<T> entities) : SugarCommand<T>(client), IUpdateable<T>
{
    private readonly List<(ColumnMap Column, Func<T, object> Value)> _sets = new();
    private HashSet<string> _only; // UpdateColumns：属性名
    private readonly HashSet<string> _ignore = new(StringComparer.OrdinalIgnoreCase);
    private bool _ignoreNull, _ignoreDefault;
    private readonly SqlWhere _sql = new();
    private readonly LambdaWhere<T> _lambdas = new();

    public IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns)
    {
        var p = columns.Parameters[0];
        foreach (var part in Split(columns.Body))
        {
            if (part is not BinaryExpression { NodeType: ExpressionType.Equal } eq || Lambda.StripConvert(eq.Left) is not MemberExpression m || m.Expression != p)
                throw new NotSupportedException("SetColumns 只支持 it.列 == 值 的组合：" + part);
            _sets.Add((Info.Require(m.Member.Name), Lambda.Value<T>(eq.Right, p)));
        }
        return this;

        static IEnumerable<Expression> Split(Expression e) =>
            e is BinaryExpression { NodeType: ExpressionType.AndAlso or ExpressionType.And } b ? Split(b.Left).Concat(Split(b.Right)) : [e];
    }

    public IUpdateable<T> SetColumns(Expression<Func<T, T>> columns)
    {
        if (columns.Body is not MemberInitExpression init) throw new NotSupportedException("SetColumns 只支持 it => new T { 列 = 值 }");
        foreach (var b in init.Bindings.Cast<MemberAssignment>())
            _sets.Add((Info.Require(b.Member.Name), Lambda.Value<T>(b.Expression, columns.Parameters[0])));
        return this;
    }

    public IUpdateable<T> SetColumns(string columnName, object value)
    {
        _sets.Add((Info.Require(columnName), _ => value));
        return this;
    }

    public IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, bool>> columns) => isUpdateColumns ? SetColumns(columns) : this;
    public IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, T>> columns) => isUpdateColumns ? SetColumns(columns) : this;

    public IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columns)
    {
        _only ??= new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        _only.UnionWith(Lambda.Members(columns));
        return this;
    }

    public IUpdateable<T> UpdateColumnsIF(bool isUpdateColumns, Expression<Func<T, object>> columns) => isUpdateColumns ? UpdateColumns(columns) : this;

    public IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columns)
    {
        _ignore.UnionWith(Lambda.Members(columns));
        return this;
    }

    /// <summary>
    /// isOffIdentity is accepted but ignored in this stub, while SqlSugar uses it for how the
    /// identity column is handled.
    /// </summary>
    public IUpdateable<T> IgnoreColumns(bool ignoreAllNullColumns, bool isOffIdentity = false, bool ignoreAllDefaultValue = false)
    {
        _ignoreNull = ignoreAllNullColumns;
        _ignoreDefault = ignoreAllDefaultValue;
        return this;
    }

    public IUpdateable<T> IgnoreColumnsIF(bool isIgnore, Expression<Func<T, object>> columns) => isIgnore ? IgnoreColumns(columns) : this;

    public IUpdateable<T> Where(Expression<Func<T, bool>> expression)
    {
        _lambdas.Add(expression);
        return this;
    }

    public IUpdateable<T> Where(string whereSql, object parameters = null)
    {
        _sql.Add(whereSql, parameters);
        return this;
    }

    public int ExecuteCommand() => Client.Database.Batch(() =>
    {
        var hasWhere = _sql.Any || _lambdas.Count > 0;
        if (_sets.Count > 0)
        {
            // 逐行赋值：右边按该行的值求出
            var rows = hasWhere || entities.Count == 0
                ? Client.Load(Info, _sql, _lambdas)
                : entities.SelectMany(e => Client.Load(Info, KeyWhere(e), new LambdaWhere<T>())).ToList();
            return rows.Sum(r => Update(_sets.Select(s => (s.Column, s.Column.ToDb(s.Value(r.Entity)))), "rowid = @rid", P("@rid", r.RowId)));
        }
        var total = 0;
        foreach (var entity in entities)
        {
            var sets = Columns(entity).Select(c => (c, c.DbValue(entity))).ToList();
            if (!hasWhere)
                total += Update(sets, $"\"{Key.Name}\" = @key", P("@key", Key.DbValue(entity)));
            else
                foreach (var (rowId, _) in Client.Load(Info, _sql, _lambdas))
                    total += Update(sets, "rowid = @rid", P("@rid", rowId));
        }
        return total;
    });

    /// <summary>整实体更新的列：非主键、未忽略；UpdateColumns 时只取所列</summary>
    private IEnumerable<ColumnMap> Columns(T entity) => Info.Columns.Where(c =>
        !c.IsPrimaryKey && !c.IsIdentity
        && (_only == null || _only.Contains(c.Property.Name) || _only.Contains(c.Name))
        && !_ignore.Contains(c.Property.Name) && !_ignore.Contains(c.Name)
        && !(_ignoreNull && c.Get(entity) == null)
        && !(_ignoreDefault && Values.IsDefault(c.Get(entity))));

    private SqlWhere KeyWhere(T entity)
    {
        var where = new SqlWhere();
        where.Add($"\"{Key.Name}\" = @key", new[] { new SugarParameter("@key", Key.DbValue(entity)) });
        return where;
    }
}

internal sealed class SugarInsertable<T>(SqlSugarClient client, T entity) : SugarCommand<T>(client), IInsertable<T>
{
    public int ExecuteCommand()
    {
        Insert(entity, false);
        return 1;
    }

    public int ExecuteReturnIdentity() => Insert(entity, false);

    public T ExecuteReturnEntity()
    {
        Insert(entity, true);
        return entity;
    }
}

internal sealed class SugarDeleteable<T>(SqlSugarClient client, T entity, bool byEntity) : SugarCommand<T>(client), IDeleteable<T>
{
    private readonly LambdaWhere<T> _lambdas = new();

    public IDeleteable<T> Where(Expression<Func<T, bool>> expression)
    {
        _lambdas.Add(expression);
        return this;
    }

    public int ExecuteCommand()
    {
        if (byEntity)
            return Client.Database.Execute($"DELETE FROM {Table} WHERE \"{Key.Name}\" = @key", [P("@key", Key.DbValue(entity))]);
        if (_lambdas.Count == 0)
            return Client.Database.Execute($"DELETE FROM {Table}");
        var rows = Client.Load(Info, new SqlWhere(), _lambdas);
        return Client.Database.Batch(() => rows.Sum(r => Client.Database.Execute($"DELETE FROM {Table} WHERE rowid = @rid", [P("@rid", r.RowId)])));
    }
}

internal sealed class SugarStorageable<T>(SqlSugarClient client, T entity) : SugarCommand<T>(client), IStorageable<T>
{
    public int ExecuteCommand()
    {
        var key = Key.Get(entity);
        var exists = !(Key.IsIdentity && Values.IsDefault(key))
                     && Convert.ToInt64(Client.Database.Scalar($"SELECT COUNT(*) FROM {Table} WHERE \"{Key.Name}\" = @key", [P("@key", Key.ToDb(key))])) > 0;
        if (!exists)
        {
            Insert(entity, true);
            return 1;
        }
        var sets = Info.Columns.Where(c => !c.IsPrimaryKey && !c.IsIdentity).Select(c => (c, c.DbValue(entity)));
        return Update(sets, $"\"{Key.Name}\" = @key", P("@key", Key.ToDb(key)));
    }
}
