/*
 * Base class for one SQLite database file whose main table is T. A derived class supplies
 * DbFileName. The SqlSugarScope is built lazily on first use of ORM, and building it creates or
 * extends T's table. On top of the scope sit several helpers. Query and change builders return
 * commands for the caller to execute. Other members cover single-row insert, update and delete,
 * batched iteration, a transaction wrapper that rolls back on error, and in-place text replacement
 * in one column.
 */
using eVideo.Data;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Threading;

namespace eVideo.Server.Models.Abstract
{
    /// <summary>
    /// 一个 SQLite 数据库文件（主表为 T）的基类：连接、建表与常用的增删改查
    /// </summary>
    /// <typeparam name="T">主表实体</typeparam>
    public abstract class SqlSugarDbAbstract<T> where T : class, new()
    {
        /// <summary>
        /// ExecutionAndPublication lets only one thread build the scope, so InitTables runs once
        /// even when several threads reach ORM first.
        /// </summary>
        private readonly Lazy<SqlSugarScope> _ORM;

        /// <summary>
        /// 数据库连接在首次使用时建立，并用 CodeFirst 建立 T 的表（已存在则补齐列）。
        /// 首次使用前数据库文件不会被创建，因此 Db.UpgradeDatabase 仍能判断副数据库是否需要从主数据库分离。
        /// </summary>
        /// <param name="isAutoCloseConnection">是否每次操作后关闭连接；为 false 时连接保持打开，退出时由 AppManager 关闭</param>
        protected SqlSugarDbAbstract(bool isAutoCloseConnection)
        {
            // The factory reads the virtual ConnectionString only on first use, after the derived
            // object is fully constructed, instead of inside this base constructor.
            _ORM = new Lazy<SqlSugarScope>(() =>
            {
                var orm = new SqlSugarScope(new ConnectionConfig()
                {
                    ConnectionString = $"DataSource={ConnectionString}",
                    DbType = DbType.Sqlite,
                    IsAutoCloseConnection = isAutoCloseConnection,
                    InitKeyType = InitKeyType.Attribute
                });
                // Only T's table is created or extended here; this class creates no tables for
                // ForEach<TEntity>.
                orm.CodeFirst.InitTables(typeof(T));
                return orm;
            }, LazyThreadSafetyMode.ExecutionAndPublication);
        }

        /// <summary>
        /// 副数据库的名称（不带扩展名）
        /// </summary>
        public abstract string DbFileName { get; }

        /// <summary>
        /// 数据库文件路径
        /// </summary>
        public virtual string ConnectionString => AppPathInfo.GetLocalSubDBFilePath(DbFileName);

        /// <summary>
        /// 数据库操作对象
        /// </summary>
        public SqlSugarScope ORM => _ORM.Value;

        #region 增删改查
        /// <summary>
        /// These builders return queries or commands that run only when the caller executes them.
        /// </summary>
        public ISugarQueryable<T> GetQueryable() => ORM.Queryable<T>();

        public IUpdateable<T> GetUpdateable() => ORM.Updateable<T>();

        public IUpdateable<T> GetUpdateable(T obj) => ORM.Updateable(obj);

        public IUpdateable<T> GetUpdateable(List<T> objs) => ORM.Updateable(objs);

        public IInsertable<T> GetInsertable(T obj) => ORM.Insertable(obj);

        public IDeleteable<T> GetDeleteable() => ORM.Deleteable<T>();

        /// <summary>
        /// 插入一条数据
        /// </summary>
        public bool Insert(T obj) => ORM.Insertable(obj).ExecuteCommand() > 0;

        /// <summary>
        /// 按主键更新一条数据的全部列
        /// </summary>
        public bool Update(T obj) => ORM.Updateable(obj).ExecuteCommand() > 0;

        /// <summary>
        /// 按主键删除一条数据
        /// </summary>
        public virtual bool Delete(T obj) => ORM.Deleteable(obj).ExecuteCommand() > 0;
        #endregion

        #region 遍历与事务
        /// <summary>
        /// 分批读取并逐条处理查询结果
        /// </summary>
        /// <param name="queryable">查询</param>
        /// <param name="action">处理</param>
        /// <param name="singleMaxReads">每批读取的数量</param>
        /// <param name="cancellationTokenSource">取消</param>
        public void ForEach(ISugarQueryable<T> queryable, Action<T> action, int singleMaxReads = 300, CancellationTokenSource cancellationTokenSource = null)
        {
            // Hands the batch size and token source straight to SqlSugar's batched ForEach.
            queryable.ForEach(action, singleMaxReads, cancellationTokenSource);
        }

        /// <summary>
        /// 逐条处理表 T 的全部数据
        /// </summary>
        public void ForEach(Action<T> action, int singleMaxReads = 300, CancellationTokenSource cancellationTokenSource = null)
        {
            ForEach(GetQueryable(), action, singleMaxReads, cancellationTokenSource);
        }

        /// <summary>
        /// 逐条处理本数据库中另一张表的全部数据
        /// </summary>
        public void ForEach<TEntity>(Action<TEntity> action, int singleMaxReads = 300, CancellationTokenSource cancellationTokenSource = null) where TEntity : class, new()
        {
            ORM.Queryable<TEntity>().ForEach(action, singleMaxReads, cancellationTokenSource);
        }

        /// <summary>
        /// 在事务中执行，出错时回滚并抛出
        /// </summary>
        public void TranInvoke(Action action)
        {
            // Operations inside action join this transaction only when they run on this ORM.
            ORM.BeginTran();
            try
            {
                action();
                ORM.CommitTran();
            }
            catch
            {
                ORM.RollbackTran();
                // A bare throw rethrows the original exception with its stack trace after the
                // rollback.
                throw;
            }
        }
        #endregion

        #region 文本替换
        /// <summary>
        /// 把表 T 中某列所含的文本替换为新文本
        /// </summary>
        /// <param name="columnName">列名</param>
        /// <param name="oldString">要替换的文本</param>
        /// <param name="newString">新文本</param>
        /// <returns>被修改的行数</returns>
        public int UpdateReplace(string columnName, string oldString, string newString)
        {
            // Null or empty text returns 0 without touching the database, which also ends the loop
            // in UpdateWhileIfReplace.
            if (string.IsNullOrEmpty(oldString))
                return 0;
            var table = ORM.EntityMaintenance.GetTableName<T>();
            // Double quotes are removed because the column name sits inside a quoted identifier;
            // the texts themselves travel as parameters.
            var column = columnName.Replace("\"", "");
            // INSTR keeps only rows that contain the text, so the returned count covers rows that
            // really change. Rows where the column is NULL are excluded, and both INSTR and
            // REPLACE are case-sensitive.
            return ORM.Ado.ExecuteCommand(
                $"UPDATE \"{table}\" SET \"{column}\" = REPLACE(\"{column}\", @oldstring, @newstring) WHERE INSTR(\"{column}\", @oldstring) > 0",
                new SugarParameter("@oldstring", oldString),
                new SugarParameter("@newstring", newString ?? ""));
        }

        /// <summary>
        /// 反复替换，直到该列中不再含有要替换的文本（如去除连续的空格）
        /// </summary>
        public void UpdateWhileIfReplace(string columnName, string oldString, string newString)
        {
            // 新文本含有旧文本时替换一次即可，否则会一直替换下去
            if (!string.IsNullOrEmpty(newString) && newString.Contains(oldString ?? ""))
            {
                // Example: replacing "a" with "aa" would add a character on every pass and never
                // finish, so it runs once.
                UpdateReplace(columnName, oldString, newString);
                return;
            }
            int changed;
            // Example: "a    b" with "  " replaced by " ": pass one gives "a  b", pass two gives
            // "a b", and pass three changes 0 rows and stops. Each pass is a separate UPDATE,
            // outside any transaction.
            do
            {
                changed = UpdateReplace(columnName, oldString, newString);
            } while (changed > 0);
        }
        #endregion
    }
}
