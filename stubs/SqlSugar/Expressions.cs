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

    /// <summary>参数：SugarParameter 序列、字典或匿名对象（属性名即参数名）</summary>
    public static IEnumerable<KeyValuePair<string, object>> Pairs(object parameters) => parameters switch
    {
        null => [],
        IEnumerable<SugarParameter> ps => ps.Select(p => KeyValuePair.Create(p.ParameterName, p.Value)),
        IEnumerable<KeyValuePair<string, object>> d => d,
        _ => parameters.GetType().GetProperties().Select(p => KeyValuePair.Create(p.Name, p.GetValue(parameters)))
    };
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
