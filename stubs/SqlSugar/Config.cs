// 替身 / stand-in for the SqlSugar package (assembly SqlSugar, namespace SqlSugar):
// configuration, enums, mapping attributes and SQL parameters.
namespace SqlSugar;

/// <summary>数据库类型（替身只支持 SQLite）</summary>
public enum DbType { Sqlite }

/// <summary>主键/自增信息的来源（替身只读特性）</summary>
public enum InitKeyType { Attribute }

/// <summary>排序方向</summary>
public enum OrderByType { Asc, Desc }

/// <summary>连接配置；ConnectionString 为 "DataSource=文件" 或直接的文件路径</summary>
public class ConnectionConfig
{
    public string ConnectionString { get; set; }
    public DbType DbType { get; set; }
    public bool IsAutoCloseConnection { get; set; }
    public InitKeyType InitKeyType { get; set; }
}

/// <summary>实体对应的表名</summary>
[AttributeUsage(AttributeTargets.Class)]
public class SugarTableAttribute : Attribute
{
    public SugarTableAttribute(string tableName) => TableName = tableName;
    public string TableName { get; set; }
}

/// <summary>属性对应的列</summary>
[AttributeUsage(AttributeTargets.Property)]
public class SugarColumnAttribute : Attribute
{
    public string ColumnName { get; set; }
    public bool IsPrimaryKey { get; set; }
    public bool IsIdentity { get; set; }
    /// <summary>以 Newtonsoft 紧凑 JSON 文本存储</summary>
    public bool IsJson { get; set; }
    public bool IsIgnore { get; set; }
    /// <summary>接受但不生成 NOT NULL：替身建的列都可为空</summary>
    public bool IsNullable { get; set; }
    /// <summary>原样写入建表语句，如 "Text COLLATE NOCASE"</summary>
    public string ColumnDataType { get; set; }
    public int Length { get; set; }
    public string DefaultValue { get; set; }
    public string ColumnDescription { get; set; }
}

/// <summary>SQL 参数（名字可带或不带 @）</summary>
public class SugarParameter
{
    public SugarParameter(string name, object value)
    {
        ParameterName = name;
        Value = value;
    }
    public string ParameterName { get; set; }
    public object Value { get; set; }
}
