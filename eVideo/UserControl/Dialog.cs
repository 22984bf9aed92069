/*
 * Shows EControl dialogs over a window and ties them either to background work or to a returned
 * result. The wait and cancel variants use ShowContent to create the content and open the dialog
 * on the UI thread. They run the work on the thread pool with Task.Run and close the dialog in a
 * finally block, whether the work finishes or throws. The result variants open a dialog through
 * ShowGetResult on the UI thread and hand back its DialogResult. The non-awaiting overloads pass
 * their task to Forget, which shows any exception in an error box.
 */
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.Tools.Extension;
using eVideo.UserControl.Dialogs.Controls;
using EControl.Controls;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace eVideo.UserControl
{
    /// <summary>
    /// 对话框帮助类：在窗口上显示等待、可取消、标签编辑、翻译、输入文本、选择目录等对话框（基于 EControl 的 Dialog）
    /// </summary>
    public static class Dialog
    {
        /// <summary>
        /// 默认的等待提示
        /// </summary>
        private const string DefaultTitle = "请稍后！";

        #region 等待对话框

        /// <summary>
        /// 显示等待对话框，在后台执行操作，完成后关闭（不等待）
        /// </summary>
        /// <param name="action">后台执行的操作</param>
        /// <param name="owner">所属元素，为空时取当前活动窗口</param>
        /// <param name="title">提示文字</param>
        public static void ShowWaitDialog(Action action, FrameworkElement owner = null, string title = DefaultTitle)
        {
            // The work still runs; the caller only does not wait for it, and failures are reported
            // through Forget.
            Forget(ShowWaitDialogAsync(action, owner, title));
        }

        /// <summary>
        /// 显示等待对话框，在后台执行异步操作，完成后关闭（不等待）
        /// </summary>
        public static void ShowWaitDialog(Func<Task> func, FrameworkElement owner = null, string title = DefaultTitle)
        {
            Forget(ShowWaitDialogAsync(func, owner, title));
        }

        /// <summary>
        /// 显示等待对话框，在后台执行操作，完成后关闭
        /// </summary>
        /// <param name="action">后台执行的操作</param>
        /// <param name="owner">所属元素，为空时取当前活动窗口</param>
        /// <param name="title">提示文字</param>
        public static Task ShowWaitDialogAsync(Action action, FrameworkElement owner = null, string title = DefaultTitle)
        {
            // Adapts the plain action to the overload that receives the dialog content, which it
            // discards.
            return ShowWaitDialogAsync(_ => action(), owner, title);
        }

        /// <summary>
        /// 显示等待对话框，在后台执行异步操作，完成后关闭
        /// </summary>
        public static async Task ShowWaitDialogAsync(Func<Task> func, FrameworkElement owner = null, string title = DefaultTitle)
        {
            // ShowContent marshals to the UI thread, so this method may be called from a
            // background thread.
            var (dialog, _) = ShowContent(owner, () => new LoadingCircleWithTitleDialog(title));
            try
            {
                // Task.Run with a Func<Task> unwraps the inner task, so the await covers the whole
                // asynchronous operation and not just its synchronous start.
                await Task.Run(func);
            }
            finally
            {
                // Closing in finally keeps the wait dialog from staying open when the work throws;
                // the exception still reaches the awaiter.
                dialog.Close();
            }
        }

        /// <summary>
        /// 显示等待对话框，在后台执行操作（操作可通过对话框修改提示文字），完成后关闭
        /// </summary>
        public static async Task ShowWaitDialogAsync(Action<LoadingCircleWithTitleDialog> action, FrameworkElement owner = null, string title = DefaultTitle)
        {
            var (dialog, ui) = ShowContent(owner, () => new LoadingCircleWithTitleDialog(title));
            try
            {
                // The action receives the created content so it can change the shown text while it
                // runs.
                await Task.Run(() => action(ui));
            }
            finally
            {
                dialog.Close();
            }
        }

        #endregion

        #region 可取消的对话框

        /// <summary>
        /// 显示带“取消”按钮的等待对话框，在后台执行操作，完成后关闭（不等待）
        /// </summary>
        /// <param name="action">后台执行的操作，应检查取消标记</param>
        /// <param name="owner">所属元素，为空时取当前活动窗口</param>
        /// <param name="title">提示文字</param>
        public static void ShowCancelDialog(Action<CancellationTokenSource> action, FrameworkElement owner = null, string title = DefaultTitle)
        {
            // The caller does not wait; exceptions from the action end up in Forget's error box.
            Forget(ShowCancelDialogAsync(action, owner, title));
        }

        /// <summary>
        /// 显示带“取消”按钮的等待对话框，在后台执行操作（操作可修改提示文字），完成后关闭（不等待）
        /// </summary>
        public static void ShowCancelDialog(Action<CancellationTokenSource, LoadingCircleWithCancelDialog> action, FrameworkElement owner = null, string title = DefaultTitle)
        {
            // Same as above, for actions that also want the dialog content.
            Forget(ShowCancelDialogAsync(action, owner, title));
        }

        /// <summary>
        /// 显示带“取消”按钮的等待对话框，在后台执行操作，完成后关闭
        /// </summary>
        public static Task ShowCancelDialogAsync(Action<CancellationTokenSource> action, FrameworkElement owner = null, string title = DefaultTitle)
        {
            // Adapts the action to the two-argument overload and ignores the dialog content.
            return ShowCancelDialogAsync((cancel, _) => action(cancel), owner, title);
        }

        /// <summary>
        /// 显示带“取消”按钮的等待对话框，在后台执行操作（操作可修改提示文字），完成后关闭
        /// </summary>
        public static async Task ShowCancelDialogAsync(Action<CancellationTokenSource, LoadingCircleWithCancelDialog> action, FrameworkElement owner = null, string title = DefaultTitle)
        {
            // The same source goes to the dialog content and to the action, so they share one
            // signal. Cancelling does not stop the action by itself, because Task.Run gets no
            // token; the action has to check it.
            var cancel = new CancellationTokenSource();
            var (dialog, ui) = ShowContent(owner, () => new LoadingCircleWithCancelDialog(cancel, title));
            try
            {
                await Task.Run(() => action(cancel, ui));
            }
            finally
            {
                // The dialog is closed even when the action throws or returns early after a
                // cancel.
                dialog.Close();
            }
        }

        #endregion

        #region 返回结果的对话框

        /// <summary>
        /// 显示翻译对话框
        /// </summary>
        /// <param name="originalText">需要翻译的文字</param>
        /// <param name="owner">所属元素，为空时取当前活动窗口</param>
        /// <returns>IsSave 为 true 时 ResultContent 为译文</returns>
        public static Task<DialogResult<string>> ShowTranslateDialogAsync(string originalText = "", FrameworkElement owner = null)
        {
            // OnUI makes the dialog open on the UI thread even when this is called from elsewhere;
            // the task comes straight from ShowGetResult.
            return OnUI(() => EControl.Controls.Dialog.ShowGetResult<string>(GetOwner(owner), new TranslateDialog(originalText)));
        }

        /// <summary>
        /// 显示输入文字对话框
        /// </summary>
        /// <param name="isMulit">是否多行输入</param>
        /// <param name="owner">所属元素，为空时取当前活动窗口</param>
        /// <param name="titleName">输入内容的名称</param>
        /// <param name="defaultText">默认文字</param>
        /// <returns>IsSave 为 true 时 ResultContent 为输入的文字</returns>
        public static Task<DialogResult<string>> ShowInputTextDialogAsync(bool isMulit, FrameworkElement owner = null, string titleName = "标题", string defaultText = "")
        {
            // The view model carries the single- or multi-line choice, the field name and the
            // starting text into the dialog.
            return OnUI(() => EControl.Controls.Dialog.ShowGetResult<string>(GetOwner(owner), new InputTextDialog(new InputTextDialogViewModel(isMulit, titleName, defaultText))));
        }

        /// <summary>
        /// 显示选择媒体库目录对话框
        /// </summary>
        /// <param name="mediaType">目录的媒体类型</param>
        /// <param name="owner">所属元素，为空时取当前活动窗口</param>
        /// <returns>IsSave 为 true 时 ResultContent 为选中的目录</returns>
        public static Task<DialogResult<FolderManagerItem>> ShowSelectFolderManagerItemDialogAsycn(MediaType mediaType, FrameworkElement owner = null)
        {
            return OnUI(() => EControl.Controls.Dialog.ShowGetResult<FolderManagerItem>(GetOwner(owner), new FolderManagerItemSelectDialog(mediaType)));
        }

        /// <summary>
        /// 显示标签编辑对话框，编辑多个标签（可从该类型的历史标签中选择）
        /// </summary>
        /// <param name="tags">原标签</param>
        /// <param name="owner">所属元素，为空时取当前活动窗口</param>
        /// <param name="editTagType">标签类型（决定历史标签记录）</param>
        /// <param name="isDisabledMergeRepeat">是否禁用合并重复的标签</param>
        /// <returns>保存时为编辑后的标签，取消时为原标签</returns>
        public static async Task<string[]> ShowTagEditStringArrDialogAsync(string[] tags, FrameworkElement owner, EditTagType editTagType, bool isDisabledMergeRepeat = false)
        {
            // A null list is treated as empty, so the fallback return below never yields null.
            tags ??= Array.Empty<string>();
            var result = await OnUI(() => EControl.Controls.Dialog.ShowGetResult<string[]>(GetOwner(owner), new TagEditDialog(new TagEditDialogViewModel(tags, editTagType, isDisabledMergeRepeat))));
            // On cancel, or on a save with no content, the original tags come back; e.g. {"a"}
            // cancelled returns {"a"}.
            return result.IsSave && result.ResultContent != null ? result.ResultContent : tags;
        }

        /// <summary>
        /// 显示标签编辑对话框，编辑以“/”分隔的标签字符串
        /// </summary>
        /// <param name="tags">原标签，以“/”分隔</param>
        /// <param name="owner">所属元素，为空时取当前活动窗口</param>
        /// <param name="editTagType">标签类型（决定历史标签记录）</param>
        /// <param name="isDisabledMergeRepeat">是否禁用合并重复的标签</param>
        /// <returns>保存时为编辑后以“/”连接的标签，取消时为原标签</returns>
        public static async Task<string> ShowTagEditStringDialogAsync(string tags, FrameworkElement owner, EditTagType editTagType, bool isDisabledMergeRepeat = false)
        {
            // Blank input becomes an empty array; otherwise the string is split on "/" by
            // ConvertHelper.
            var array = string.IsNullOrWhiteSpace(tags) ? Array.Empty<string>() : Tools.Helper.ConvertHelper.StringSplitMultiArray(tags, "/");
            var result = await OnUI(() => EControl.Controls.Dialog.ShowGetResult<string[]>(GetOwner(owner), new TagEditDialog(new TagEditDialogViewModel(array, editTagType, isDisabledMergeRepeat))));
            // Example: "a/b" saved as {"a","b","c"} returns "a/b/c". On cancel, the original
            // string comes back unchanged, even if it is null or whitespace.
            return result.IsSave && result.ResultContent != null ? string.Join("/", result.ResultContent) : tags;
        }

        #endregion

        /// <summary>
        /// 取对话框的所属元素：传入的元素，否则为当前活动窗口或主窗口
        /// </summary>
        private static FrameworkElement GetOwner(FrameworkElement owner)
        {
            if (owner != null) return owner;
            var app = Application.Current;
            // With no owner given, the first active window of the application is used, or else
            // MainWindow.
            return app.Windows.OfType<System.Windows.Window>().FirstOrDefault(i => i.IsActive) ?? app.MainWindow;
        }

        /// <summary>
        /// 在界面线程上创建内容并显示对话框
        /// </summary>
        private static (EControl.Controls.Dialog dialog, T content) ShowContent<T>(FrameworkElement owner, Func<T> createContent)
        {
            // The content and the dialog are both created in one UI-thread call, because WPF
            // elements belong to the thread that creates them.
            return OnUI(() =>
            {
                var content = createContent();
                return (EControl.Controls.Dialog.Show(GetOwner(owner), content), content);
            });
        }

        private static T OnUI<T>(Func<T> func)
        {
            var dispatcher = Application.Current.Dispatcher;
            // Runs func inline when already on the UI thread; otherwise it blocks the caller until
            // the dispatcher has run func.
            return dispatcher.CheckAccess() ? func() : dispatcher.Invoke(func);
        }

        /// <summary>
        /// 不等待的对话框：操作出错时提示错误信息
        /// </summary>
        private static async void Forget(Task task)
        {
            // async void lets callers drop the task while its exception is still observed here;
            // without this catch, the exception would be rethrown on the synchronization context
            // instead of shown.
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                // The error box goes through OnUI because this continuation may not be on the UI
                // thread.
                OnUI(() => HandyControl.Controls.MessageBox.Error(ex.GetAllMessages(), "错误"));
            }
        }
    }
}
