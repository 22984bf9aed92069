// 替身 / stand-in for the SqlSugar package (assembly SqlSugar, namespace SqlSugar):
// ISugarQueryable<T>. String conditions run on SQLite; lambda conditions, ordering, Select and paging run in memory
// over the rows that SQLite returns.
using System.Linq.Expressions;

namespace SqlSugar;

/// <summary>查询（各方法修改自身并返回自身）</summary>
public interface ISugarQueryable<T>
{
    ISugarQueryable<T> Where(Expression<Func<T, bool>> expression);
    /// <summary>SQL 条件，参数为匿名对象（属性名即参数名）</summary>
    ISugarQueryable<T> Where(string whereString, object parameters = null);
    ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    /// <summary>"列 [asc|desc], ..."，列为数据库列名或属性名；random() 为随机</summary>
    ISugarQueryable<T> OrderBy(string orderFields);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression);
    ISugarQueryable<T> Distinct();
    ISugarQueryable<T> Take(int num);
    T First();
    T First(Expression<Func<T, bool>> expression);
    bool Any();
    bool Any(Expression<Func<T, bool>> expression);
    int Count();
    int Count(Expression<Func<T, bool>> expression);
    List<T> ToList();
    /// <summary>分页，pageIndex 从 1 开始（0 视为 1）</summary>
    List<T> ToPageList(int pageIndex, int pageSize);
    List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber, ref int totalPage);
    /// <summary>先读出全部结果再逐个回调（回调里可写同一数据库）</summary>
    void ForEach(Action<T> action, int singleMaxReads = 300, CancellationTokenSource cancellationTokenSource = null);
}

internal sealed class SugarQueryable<T> : ISugarQueryable<T>
{
    private readonly SqlSugarClient _client;
    private readonly Func<IEnumerable<T>> _source; // Select 之后：上一级的结果
    private readonly SqlWhere _sql = new();
    private readonly LambdaWhere<T> _lambdas = new();
    private readonly List<(Func<T, object> Key, bool Desc, bool NoCase)> _orders = new();
    private bool _distinct;
    private int? _take;

    public SugarQueryable(SqlSugarClient client) => _client = client;

    private SugarQueryable(Func<IEnumerable<T>> source, bool distinct)
    {
        _source = source;
        _distinct = distinct;
    }

    public ISugarQueryable<T> Where(Expression<Func<T, bool>> expression)
    {
        _lambdas.Add(expression);
        return this;
    }

    public ISugarQueryable<T> Where(string whereString, object parameters = null)
    {
        if (_source != null) throw new NotSupportedException("Select 之后不能再用 SQL 条件");
        _sql.Add(whereString, parameters);
        return this;
    }

    public ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;

    public ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc)
    {
        var noCase = Lambda.StripConvert(expression.Body) is MemberExpression m && EntityInfo.Of(typeof(T)).Find(m.Member.Name)?.NoCase == true;
        _orders.Add((Lambda.Compile(expression), type == OrderByType.Desc, noCase));
        return this;
    }

    public ISugarQueryable<T> OrderBy(string orderFields)
    {
        // Each comma-separated field is parsed here and sorted in memory, using only its first
        // word as a column or property name, or random(); SqlSugar passes the order string to the
        // database as SQL, so expressions the database would accept are not understood by this
        // stub.
        foreach (var field in (orderFields ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var words = field.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var desc = words.Length > 1 && words[^1].Equals("desc", StringComparison.OrdinalIgnoreCase);
            var name = words[0].Split('.')[^1].Trim('"', '[', ']', '`', '\'');
            if (name.Equals("random()", StringComparison.OrdinalIgnoreCase))
            {
                _orders.Add((_ => SqlFunc.GetRandom(), desc, false));
                continue;
            }
            var column = EntityInfo.Of(typeof(T)).Require(name);
            var noCase = column.NoCase || field.Contains("NOCASE", StringComparison.OrdinalIgnoreCase);
            _orders.Add((x => column.Get(x), desc, noCase));
        }
        return this;
    }

    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression)
    {
        var select = Lambda.Compile(expression);
        return new SugarQueryable<TResult>(() => Run(null, false).Select(select), _distinct);
    }

    public ISugarQueryable<T> Distinct()
    {
        _distinct = true;
        return this;
    }

    public ISugarQueryable<T> Take(int num)
    {
        _take = num;
        return this;
    }

    public T First() => Run(null).FirstOrDefault();
    public T First(Expression<Func<T, bool>> expression) => Run(expression).FirstOrDefault();
    public bool Any() => Run(null).Any();
    public bool Any(Expression<Func<T, bool>> expression) => Run(expression).Any();
    public int Count() => Run(null).Count();
    public int Count(Expression<Func<T, bool>> expression) => Run(expression).Count();
    public List<T> ToList() => Run(null).ToList();

    public List<T> ToPageList(int pageIndex, int pageSize)
    {
        int total = 0, pages = 0;
        return ToPageList(pageIndex, pageSize, ref total, ref pages);
    }

    public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber, ref int totalPage)
    {
        var all = Run(null).ToList();
        totalNumber = all.Count;
        totalPage = pageSize > 0 ? (all.Count + pageSize - 1) / pageSize : 0;
        return all.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize).ToList();
    }

    public void ForEach(Action<T> action, int singleMaxReads = 300, CancellationTokenSource cancellationTokenSource = null)
    {
        // singleMaxReads is ignored here: all rows are read into a list before the first callback,
        // whereas SqlSugar's ForEach reads the query in pages of singleMaxReads rows.
        foreach (var item in ToList())
        {
            if (cancellationTokenSource?.IsCancellationRequested == true) break;
            action(item);
        }
    }

    /// <summary>取行 → 条件 → 排序 → 去重 → Take</summary>
    private IEnumerable<T> Run(Expression<Func<T, bool>> extra, bool distinct = true)
    {
        var lambdas = _lambdas.With(extra);
        IEnumerable<T> rows = _source != null
            ? _source().Where(lambdas.Test)
            : _client.Load(EntityInfo.Of(typeof(T)), _sql, lambdas).Select(r => r.Entity);
        IOrderedEnumerable<T> ordered = null;
        foreach (var (key, desc, noCase) in _orders)
        {
            var cmp = new Values.SortComparer(noCase);
            ordered = ordered == null
                ? desc ? rows.OrderByDescending(key, cmp) : rows.OrderBy(key, cmp)
                : desc ? ordered.ThenByDescending(key, cmp) : ordered.ThenBy(key, cmp);
        }
        rows = ordered ?? rows;
        if (distinct && _distinct) rows = rows.Distinct();
        return _take is int n ? rows.Take(n) : rows;
    }
}
