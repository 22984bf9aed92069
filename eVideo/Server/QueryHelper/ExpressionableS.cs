/*
 * Wraps one SqlSugar Expressionable<T> and exposes its And, AndIF and Or steps as chainable calls
 * that return this builder. SetWheres adds conditions for each value in a sequence through a
 * caller-supplied callback. ToExpression returns the combined lambda for use in a query.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace eVideo.Server.QueryHelper
{
    /// <summary>
    /// 查询条件构造器：包装 SqlSugar 的 Expressionable，另可按一组值逐个添加条件
    /// </summary>
    public class ExpressionableS<T> where T : class, new()
    {
        private readonly Expressionable<T> _Expressionable = new();

        /// <summary>
        /// 并且
        /// </summary>
        public ExpressionableS<T> And(Expression<Func<T, bool>> exp)
        {
            // The wrapped builder's return value is dropped and this wrapper is returned, so
            // chains stay on ExpressionableS. Conditions accumulate in call order.
            _Expressionable.And(exp);
            return this;
        }

        /// <summary>
        /// 条件成立时并且
        /// </summary>
        public ExpressionableS<T> AndIF(bool isAnd, Expression<Func<T, bool>> exp)
        {
            _Expressionable.AndIF(isAnd, exp);
            return this;
        }

        /// <summary>
        /// 或者
        /// </summary>
        public ExpressionableS<T> Or(Expression<Func<T, bool>> exp)
        {
            _Expressionable.Or(exp);
            return this;
        }

        /// <summary>
        /// 对每个值调用 setWhere 添加条件（如每个关键字都必须包含）
        /// </summary>
        /// <param name="values">值，可为空</param>
        /// <param name="setWhere">参数为本构造器与当前值</param>
        public ExpressionableS<T> SetWheres<TV>(IEnumerable<TV> values, Action<ExpressionableS<T>, TV> setWhere)
        {
            // A null sequence leaves the builder unchanged, as does an empty one.
            if (values == null)
                return this;
            foreach (var value in values)
            {
                // The callback receives this builder, so any conditions it adds join the same
                // chain. For example, keywords a and b with an And-contains callback require both.
                setWhere(this, value);
            }
            return this;
        }

        /// <summary>
        /// 条件成立时对每个值添加条件
        /// </summary>
        public ExpressionableS<T> SetWheresIf<TV>(bool isSet, IEnumerable<TV> values, Action<ExpressionableS<T>, TV> setWhere)
        {
            // When isSet is false, the values are never enumerated.
            return isSet ? SetWheres(values, setWhere) : this;
        }

        /// <summary>
        /// 合成的条件（没有条件时恒为真）
        /// </summary>
        public Expression<Func<T, bool>> ToExpression() => _Expressionable.ToExpression();
    }
}
