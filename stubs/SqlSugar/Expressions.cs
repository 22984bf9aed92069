// 替身 / stand-in for the SqlSugar package (assembly SqlSugar, namespace SqlSugar):
// Expressionable, SqlFunc, SQL conditions, and the in-memory evaluation of lambda conditions.
using System.Collections;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SqlSugar;

/// <summary>条件拼接器：按调用顺序左结合，空时为 x => true</summary>
public class Expressionable<T> where T : class, new()
{
    private Expression<Func<T, bool>> _expression;

    public Expressionable<T> And(Expression<Func<T, bool>> exp)
    {
        _expression = _expression == null ? exp : Lambda.Combine(_expression, exp, ExpressionType.AndAlso);
        return this;
    }

    public Expressionable<T> AndIF(bool isAnd, Expression<Func<T, bool>> exp) => isAnd ? And(exp) : this;

    public Expressionable<T> Or(Expression<Func<T, bool>> exp)
    {
        _expression = _expression == null ? exp : Lambda.Combine(_expression, exp, ExpressionType.OrElse);
        return this;
    }

    public Expressionable<T> OrIF(bool isOr, Expression<Func<T, bool>> exp) => isOr ? Or(exp) : this;

    public Expression<Func<T, bool>> ToExpression() => _expression ?? (x => true);
}

/// <summary>条件里用的函数；在内存中按 SQLite 的含义求值</summary>
public static class SqlFunc
{
    /// <summary>null、空字符串或空集合</summary>
    public static bool IsNullOrEmpty(object thisValue) =>
        thisValue is null || thisValue is string { Length: 0 } || (thisValue is ICollection c && c.Count == 0);

    /// <summary>字符串；JSON 列（集合、对象）为其存储的 JSON 文本</summary>
    public static string ToString(object value) => value switch
    {
        null => null,
        string s => s,
        _ when Values.IsScalar(value.GetType()) => Convert.ToString(Values.ToDb(value), CultureInfo.InvariantCulture),
        _ => Values.Json(value)
    };

    /// <summary>同 SQLite CAST(x AS INTEGER)：取开头的整数，没有则为 0</summary>
    public static int ToInt32(object value)
    {
        // Like every SqlFunc method in this stub, this returns a value computed in memory when
        // called directly, whereas SqlSugar's SqlFunc methods only stand for SQL functions inside
        // expressions and throw NotSupportedException if actually invoked.
        if (value is null) return 0;
        if (value is not string s) return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        var m = Regex.Match(s, @"^\s*[+-]?\d+");
        return m.Success && int.TryParse(m.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0;
    }

    public static string Replace(object value, string oldChar, string newChar)
    {
        var s = ToString(value);
        return s == null || string.IsNullOrEmpty(oldChar) ? s : s.Replace(oldChar, newChar ?? "", StringComparison.Ordinal);
    }

    public static int GetRandom() => Random.Shared.Next();
}

/// <summary>字符串条件（在 SQLite 上执行）及其参数</summary>
internal sealed class SqlWhere
{
    private readonly List<string> _parts = new();
    public List<KeyValuePair<string, object>> Parameters { get; } = new();
    public bool Any => _parts.Count > 0;
    public string Clause => _parts.Count == 0 ? "" : " WHERE " + string.Join(" AND ", _parts);

    public void Add(string sql, object parameters)
    {
        _parts.Add("(" + sql + ")");
        Parameters.AddRange(Pairs(parameters));
    }

    public SqlWhere Copy()
    {
        var copy = new SqlWhere();
        copy._parts.AddRange(_parts);
        copy.Parameters.AddRange(Parameters);
        return copy;
    }

    /// <summary>参数：SugarParameter 序列、字典或匿名对象（属性名即参数名）</summary>
    public static IEnumerable<KeyValuePair<string, object>> Pairs(object parameters) => parameters switch
    {
        null => [],
        IEnumerable<SugarParameter> ps => ps.Select(p => KeyValuePair.Create(p.ParameterName, p.Value)),
        IEnumerable<KeyValuePair<string, object>> d => d,
        _ => parameters.GetType().GetProperties().Select(p => KeyValuePair.Create(p.Name, p.GetValue(parameters)))
    };
}

/// <summary>
/// Lambda 条件：在内存中对读出的实体判定。其中形如 it.列 == 值 的 && 分支另译为 SQL 预筛选
/// （列 = 值 OR 列 IS NULL），只为少读行；结果仍以内存判定为准。
/// </summary>
internal sealed class LambdaWhere<T>
{
    private readonly List<(Expression<Func<T, bool>> Expression, Func<T, bool> Test)> _items = new();

    public int Count => _items.Count;

    public LambdaWhere<T> Add(Expression<Func<T, bool>> expression)
    {
        _items.Add((expression, Lambda.Predicate(expression)));
        return this;
    }

    /// <summary>副本，另加一个条件（First/Any/Count 的参数）</summary>
    public LambdaWhere<T> With(Expression<Func<T, bool>> expression)
    {
        var copy = new LambdaWhere<T>();
        copy._items.AddRange(_items);
        return expression == null ? copy : copy.Add(expression);
    }

    public bool Test(T entity) => _items.All(i => i.Test(entity));

    public void Prefilter(SqlWhere sql, EntityInfo info)
    {
        foreach (var (e, _) in _items)
            foreach (var part in Split(e.Body))
                if (Equality(part, e.Parameters[0], info) is var (column, value))
                {
                    var name = "@__w" + sql.Parameters.Count;
                    sql.Add($"\"{column}\" = {name} OR \"{column}\" IS NULL", new[] { new SugarParameter(name, value) });
                }

        static IEnumerable<Expression> Split(Expression e) =>
            e is BinaryExpression { NodeType: ExpressionType.AndAlso } b ? Split(b.Left).Concat(Split(b.Right)) : [e];
    }

    /// <summary>it.列 == 值 / 值 == it.列 / it.列.Equals(值)，值不含 it，列为字符串、整数、枚举或 bool</summary>
    private static (string Column, object DbValue)? Equality(Expression part, ParameterExpression p, EntityInfo info)
    {
        var (left, right) = part switch
        {
            BinaryExpression { NodeType: ExpressionType.Equal } b => (b.Left, b.Right),
            MethodCallExpression { Method.Name: "Equals", Object: not null, Arguments.Count: 1 } c => (c.Object, c.Arguments[0]),
            _ => (null, null)
        };
        if (left == null) return null;
        if (Lambda.StripConvert(right) is MemberExpression { Expression: var re } && re == p) (left, right) = (right, left);
        if (Lambda.StripConvert(left) is not MemberExpression { Member: PropertyInfo prop, Expression: var le } || le != p) return null;
        var column = info.Columns.FirstOrDefault(c => c.Property == prop || c.Property.Name == prop.Name);
        var t = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
        if (column == null || column.IsJson || !(t == typeof(string) || t == typeof(bool) || t.IsEnum
            || t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte)))
            return null;
        if (new Uses(p).Check(right)) return null;
        try
        {
            var value = Expression.Lambda(right).Compile(preferInterpretation: true).DynamicInvoke();
            return value == null ? null : (column.Name, column.ToDb(value));
        }
        catch
        {
            return null; // 取值出错（如捕获的对象为空）：不预筛选，由内存判定
        }
    }

    private sealed class Uses(ParameterExpression p) : ExpressionVisitor
    {
        private bool _found;
        public bool Check(Expression e)
        {
            Visit(e);
            return _found;
        }
        protected override Expression VisitParameter(ParameterExpression node)
        {
            _found |= node == p;
            return node;
        }
    }
}

/// <summary>Lambda 的内存求值与解析</summary>
internal static class Lambda
{
    /// <summary>左右两个条件合成一个（统一参数）</summary>
    public static Expression<Func<T, bool>> Combine<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right, ExpressionType op)
    {
        var p = left.Parameters[0];
        var body = new Replace(right.Parameters[0], p).Visit(right.Body);
        return Expression.Lambda<Func<T, bool>>(Expression.MakeBinary(op, left.Body, body), p);
    }

    public static Func<T, TResult> Compile<T, TResult>(Expression<Func<T, TResult>> e) =>
        ((Expression<Func<T, TResult>>)new Rewrite().Visit(e)).Compile();

    /// <summary>条件：遇到空引用视为不满足（同 SQL 中 NULL 不满足条件）</summary>
    public static Func<T, bool> Predicate<T>(Expression<Func<T, bool>> e)
    {
        var f = Compile(e);
        return x =>
        {
            try { return f(x); }
            catch (NullReferenceException) { return false; }
        };
    }

    /// <summary>以参数为输入、返回 object 的取值函数（SetColumns 的右值）</summary>
    public static Func<T, object> Value<T>(Expression body, ParameterExpression p) =>
        Compile(Expression.Lambda<Func<T, object>>(Expression.Convert(body, typeof(object)), p));

    /// <summary>it => it.A、it => new { it.A, B = it.B }、it => new T { A = .. } 中的属性名</summary>
    public static List<string> Members(LambdaExpression e)
    {
        var body = StripConvert(e.Body);
        return body switch
        {
            MemberExpression m => [m.Member.Name],
            NewExpression n => n.Arguments.Select((a, i) => StripConvert(a) is MemberExpression m ? m.Member.Name : n.Members![i].Name).ToList(),
            MemberInitExpression mi => mi.Bindings.Select(b => b.Member.Name).ToList(),
            _ => throw new NotSupportedException("不支持的列表达式：" + e)
        };
    }

    public static Expression StripConvert(Expression e)
    {
        while (e is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } u) e = u.Operand;
        return e;
    }

    private sealed class Replace(ParameterExpression from, ParameterExpression to) : ExpressionVisitor
    {
        protected override Expression VisitParameter(ParameterExpression node) => node == from ? to : node;
    }

    /// <summary>
    /// 改写为内存可求值的形式：JSON 列的 .ToString() 取其 JSON 文本；字符串方法空值安全，
    /// Contains/StartsWith/EndsWith 不分大小写（同 SQLite LIKE）。
    /// </summary>
    private sealed class Rewrite : ExpressionVisitor
    {
        private static readonly MethodInfo JsonText = typeof(SqlFunc).GetMethod(nameof(SqlFunc.ToString), [typeof(object)]);

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            if (node.Object is MemberExpression { Member: PropertyInfo p } m && node.Method.Name == nameof(ToString)
                && node.Arguments.Count == 0 && p.GetCustomAttribute<SugarColumnAttribute>()?.IsJson == true)
                return Expression.Call(JsonText, Expression.Convert(Visit(m), typeof(object)));
            if (node.Object?.Type == typeof(string) && node.Method.Name == nameof(ToString) && node.Arguments.Count == 0)
                return Visit(node.Object);
            if (node.Object != null && node.Method.DeclaringType == typeof(string)
                && node.Arguments.All(a => a.Type == typeof(string))
                && typeof(Text).GetMethod(node.Method.Name, Enumerable.Repeat(typeof(string), node.Arguments.Count + 1).ToArray()) is { } safe)
                return Expression.Call(safe, [Visit(node.Object), .. node.Arguments.Select(Visit)]);
            return base.VisitMethodCall(node);
        }
    }

    /// <summary>空值安全的字符串方法</summary>
    public static class Text
    {
        public static bool Contains(string s, string v) => s != null && v != null && s.Contains(v, StringComparison.OrdinalIgnoreCase);
        public static bool StartsWith(string s, string v) => s != null && v != null && s.StartsWith(v, StringComparison.OrdinalIgnoreCase);
        public static bool EndsWith(string s, string v) => s != null && v != null && s.EndsWith(v, StringComparison.OrdinalIgnoreCase);
        public static bool Equals(string s, string v) => string.Equals(s, v);
        public static string ToLower(string s) => s?.ToLowerInvariant();
        public static string ToUpper(string s) => s?.ToUpperInvariant();
        public static string Trim(string s) => s?.Trim();
    }
}
