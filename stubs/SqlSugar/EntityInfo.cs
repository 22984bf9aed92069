// 替身 / stand-in for the SqlSugar package (assembly SqlSugar, namespace SqlSugar):
// how an entity type maps to a table, and how values go to and come from SQLite.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;

namespace SqlSugar;

/// <summary>实体与表的对应信息</summary>
public class EntityInfo
{
    private static readonly ConcurrentDictionary<Type, EntityInfo> Cache = new();

    public string EntityName { get; private set; }
    public string DbTableName { get; private set; }
    public Type Type { get; private set; }

    internal List<ColumnMap> Columns { get; } = new();
    private readonly Dictionary<string, ColumnMap> _byName = new(StringComparer.OrdinalIgnoreCase);
    internal ColumnMap Key => Columns.FirstOrDefault(c => c.IsPrimaryKey) ?? Columns.FirstOrDefault(c => c.IsIdentity);

    internal static EntityInfo Of(Type type) => Cache.GetOrAdd(type, t =>
    {
        var info = new EntityInfo
        {
            Type = t,
            EntityName = t.Name,
            DbTableName = t.GetCustomAttribute<SugarTableAttribute>()?.TableName ?? t.Name
        };
        foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            var a = p.GetCustomAttribute<SugarColumnAttribute>();
            if (a?.IsIgnore == true || p.GetIndexParameters().Length > 0 || p.GetMethod?.IsPublic != true || p.SetMethod?.IsPublic != true)
                continue;
            if (a?.IsJson != true && !Values.IsScalar(p.PropertyType))
                continue; // ICommand 等不可存储的属性
            info.Columns.Add(new ColumnMap(p, a));
        }
        foreach (var c in info.Columns) info._byName.TryAdd(c.Property.Name, c);
        foreach (var c in info.Columns) info._byName[c.Name] = c; // 列名优先
        return info;
    });

    /// <summary>按列名或属性名（不分大小写）找列</summary>
    internal ColumnMap Find(string name) => _byName.GetValueOrDefault(name);

    internal ColumnMap Require(string name) =>
        Find(name) ?? throw new ArgumentException($"{EntityName} 没有列 {name}");

    /// <summary>由一行（列名→值）造出实体；空值保持属性的默认值</summary>
    internal object Create(IDictionary<string, object> row)
    {
        var entity = Activator.CreateInstance(Type);
        foreach (var (name, value) in row)
            Find(name)?.SetFromDb(entity, value);
        return entity;
    }
}

/// <summary>一列：属性、列名与特性</summary>
internal sealed class ColumnMap
{
    public ColumnMap(PropertyInfo p, SugarColumnAttribute a)
    {
        Property = p;
        Name = string.IsNullOrEmpty(a?.ColumnName) ? p.Name : a.ColumnName;
        IsPrimaryKey = a?.IsPrimaryKey == true;
        IsIdentity = a?.IsIdentity == true;
        IsJson = a?.IsJson == true;
        Attribute = a;
    }

    public PropertyInfo Property { get; }
    public string Name { get; }
    public bool IsPrimaryKey { get; }
    public bool IsIdentity { get; }
    public bool IsJson { get; }
    public SugarColumnAttribute Attribute { get; }
    public bool NoCase => Attribute?.ColumnDataType?.Contains("NOCASE", StringComparison.OrdinalIgnoreCase) == true;

    public object Get(object entity) => Property.GetValue(entity);

    /// <summary>实体上此列的数据库值</summary>
    public object DbValue(object entity) => ToDb(Get(entity));

    /// <summary>任意值转为此列的数据库值（先转成属性类型）</summary>
    public object ToDb(object value) =>
        IsJson ? (value == null ? DBNull.Value : Values.Json(value)) : Values.ToDb(Values.ChangeType(value, Property.PropertyType));

    public void SetFromDb(object entity, object value)
    {
        if (value == null || value is DBNull) return;
        try
        {
            Property.SetValue(entity, IsJson ? Values.FromJson(Convert.ToString(value, CultureInfo.InvariantCulture), Property.PropertyType)
                                             : Values.ChangeType(value, Property.PropertyType));
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException or JsonException or ArgumentException)
        {
            // 旧库里不合类型的值：保持默认值
        }
    }

    /// <summary>建表/加列时的列定义</summary>
    public string Ddl(bool create)
    {
        if (IsIdentity && create) return $"\"{Name}\" INTEGER PRIMARY KEY AUTOINCREMENT";
        var type = Attribute?.ColumnDataType;
        if (string.IsNullOrWhiteSpace(type))
        {
            var t = Nullable.GetUnderlyingType(Property.PropertyType) ?? Property.PropertyType;
            // These type names are written for SQLite alone (INTEGER, REAL, BLOB, TEXT), whereas
            // SqlSugar picks column types for the configured database.
            type = IsJson ? "TEXT"
                : t == typeof(bool) || t.IsEnum || t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte)
                  || t == typeof(sbyte) || t == typeof(ushort) || t == typeof(uint) || t == typeof(ulong) ? "INTEGER"
                : t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? "REAL"
                : t == typeof(byte[]) ? "BLOB"
                : t == typeof(string) && Attribute?.Length > 0 ? $"VARCHAR({Attribute.Length})"
                : "TEXT";
        }
        var ddl = $"\"{Name}\" {type}";
        if (IsPrimaryKey && create) ddl += " PRIMARY KEY";
        var def = Attribute?.DefaultValue;
        if (def != null)
            ddl += double.TryParse(def, NumberStyles.Float, CultureInfo.InvariantCulture, out _)
                ? $" DEFAULT {def}" : $" DEFAULT '{def.Replace("'", "''")}'";
        return ddl;
    }
}

/// <summary>值的转换：.NET ↔ SQLite，JSON 文本</summary>
internal static class Values
{
    private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings());
    private const string DateFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

    public static bool IsScalar(Type t)
    {
        t = Nullable.GetUnderlyingType(t) ?? t;
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
               || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[]);
    }

    /// <summary>Newtonsoft 紧凑 JSON（不受全局 DefaultSettings 影响）</summary>
    public static string Json(object value)
    {
        using var w = new StringWriter(CultureInfo.InvariantCulture);
        Serializer.Serialize(w, value);
        return w.ToString();
    }

    public static object FromJson(string text, Type type)
    {
        using var r = new JsonTextReader(new StringReader(text));
        return Serializer.Deserialize(r, type);
    }

    /// <summary>.NET 值 → SQLite 参数值：枚举与 bool 为整数，时间为文本，其他对象为 JSON</summary>
    public static object ToDb(object v) => v switch
    {
        null or DBNull => DBNull.Value,
        Enum e => Convert.ToInt64(e, CultureInfo.InvariantCulture),
        bool b => b ? 1L : 0L,
        DateTime d => d.ToString(DateFormat, CultureInfo.InvariantCulture),
        DateTimeOffset d => d.ToString("O", CultureInfo.InvariantCulture),
        TimeSpan s => s.ToString("c", CultureInfo.InvariantCulture),
        Guid g => g.ToString(),
        char c => c.ToString(),
        decimal m => (double)m,
        string or byte[] => v,
        _ when v.GetType().IsPrimitive => v,
        _ => Json(v)
    };

    /// <summary>把值转为目标类型（数据库读出的值、SetColumns 的右值等）</summary>
    public static object ChangeType(object v, Type type)
    {
        if (v == null || v is DBNull) return null;
        if (type.IsInstanceOfType(v)) return v;
        var t = Nullable.GetUnderlyingType(type) ?? type;
        if (t.IsInstanceOfType(v)) return v;
        var inv = CultureInfo.InvariantCulture;
        if (t == typeof(string)) return v is DateTime d0 ? d0.ToString(DateFormat, inv) : Convert.ToString(v, inv);
        if (t.IsEnum)
            return v is string es
                ? (long.TryParse(es, out var n) ? Enum.ToObject(t, n) : Enum.Parse(t, es, true))
                : Enum.ToObject(t, Convert.ToInt64(v, inv));
        if (t == typeof(bool))
            return v is string bs ? bs == "1" || bs.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(v, inv) != 0;
        if (t == typeof(DateTime)) return v is string ds ? DateTime.Parse(ds, inv) : new DateTime(Convert.ToInt64(v, inv));
        if (t == typeof(DateTimeOffset)) return DateTimeOffset.Parse(Convert.ToString(v, inv), inv);
        if (t == typeof(TimeSpan)) return TimeSpan.Parse(Convert.ToString(v, inv), inv);
        if (t == typeof(Guid)) return Guid.Parse(Convert.ToString(v, inv));
        if (t == typeof(char)) return Convert.ToString(v, inv) is { Length: > 0 } cs ? cs[0] : default(char);
        return Convert.ChangeType(v is string s ? s.Trim() : v, t, inv);
    }

    /// <summary>空值或类型默认值（IgnoreColumns 的 ignoreAllDefault 用）</summary>
    public static bool IsDefault(object v) =>
        v == null || (v.GetType().IsValueType && v.Equals(Activator.CreateInstance(v.GetType())));

    /// <summary>排序用比较：null 在前；字符串按序数（NOCASE 列不分大小写）；集合等按 JSON 文本</summary>
    public sealed class SortComparer(bool ignoreCase) : IComparer<object>
    {
        public int Compare(object x, object y)
        {
            if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
            if (x is string a && y is string b)
                return ignoreCase ? string.Compare(a, b, StringComparison.OrdinalIgnoreCase) : string.CompareOrdinal(a, b);
            if (x.GetType() == y.GetType() && x is IComparable c) return c.CompareTo(y);
            return string.CompareOrdinal(Text(x), Text(y));
        }

        private static string Text(object o) => IsScalar(o.GetType()) ? Convert.ToString(o, CultureInfo.InvariantCulture) : Json(o);
    }
}
