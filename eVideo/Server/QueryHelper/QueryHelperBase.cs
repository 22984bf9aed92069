/*
 * Shared base for the query helpers: it holds the filter object of type T that a view can bind to,
 * the ordering settings and a reset command. Subclasses supply the starting queryable and override
 * GetSugarQueryable to add their conditions.
 */
using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SqlSugar;

namespace eVideo.Server.QueryHelper
{
    public abstract class QueryHelperBase<T> : ObservableObject where T : class, new()
    {
        public abstract ISugarQueryable<T> SugarQueryable { get; }

        private T _WhereObj = new();

        public T WhereObj
        {
            get => _WhereObj; set
            {
                _WhereObj = value;
                OnPropertyChanged(nameof(WhereObj));
            }
        }

        public OrderByType OrderByType { get; set; }

        /// <summary>
        /// 是否需要排序
        /// </summary>
        public bool IsOrder { get; set; }

        public virtual void ReSetWhere() => WhereObj = new T();
        /// <summary>
        /// Each read of this property builds a new RelayCommand that calls the overridable
        /// ReSetWhere.
        /// </summary>
        public ICommand ResetWhereCommand => new Lazy<RelayCommand>(() => new(() =>
        {
            ReSetWhere();
        })).Value;

        public virtual ISugarQueryable<T> GetSugarQueryable()
        {
            return SugarQueryable;
        }
    }
}
