/*
 * Provides the helpers that the models' UpdateUI methods use to apply a saved or deleted record to
 * collections bound to open pages, running that work on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 把保存或删除后的数据同步到已打开页面的集合（各模型的 UpdateUI 使用）
    /// </summary>
    internal static class ModelUIUpdater
    {
        /// <summary>
        /// 在界面线程上执行（程序没有界面时无需同步，不执行）
        /// </summary>
        internal static void Invoke(Action action)
        {
            // Dispatcher.Invoke is synchronous, so the caller waits until the action has finished
            // on the UI thread.
            Application.Current?.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// 删除时移除集合中与之相同的项，否则用新对象替换
        /// </summary>
        /// <param name="collection">页面的集合（页面未打开时为 null）</param>
        /// <param name="isSame">判断是否为同一条数据</param>
        /// <param name="newItem">替换用的新对象</param>
        /// <param name="isDelete">是否为删除</param>
        internal static void Refresh<T>(IList<T> collection, Func<T, bool> isSame, T newItem, bool isDelete)
        {
            if (collection == null)
                return;
            // Walks backwards so that RemoveAt does not shift items still to be visited. Every
            // match is handled, not just the first, and all matches receive the same newItem
            // instance.
            for (int i = collection.Count - 1; i >= 0; i--)
            {
                if (!isSame(collection[i]))
                    continue;
                if (isDelete)
                    collection.RemoveAt(i);
                else
                    collection[i] = newItem;
            }
        }
    }
}
