// 替身（stand-in）：SharpHook 包（程序集 SharpHook，命名空间 SharpHook）的 SimpleGlobalHook。
// 全局钩子是设备：这里不挂系统钩子，RunAsync 只表示“钩子在运行”，直到 Dispose；事件不会自行触发。
using System;
using System.Threading.Tasks;

namespace SharpHook
{
    /// <summary>
    /// 全局键盘/鼠标钩子（替身：不接入系统，不产生事件）
    /// </summary>
    public class SimpleGlobalHook : IDisposable
    {
        private readonly object gate = new object();
        private TaskCompletionSource<bool> running;
        private bool disposed;

#pragma warning disable CS0067 // 替身不接入系统钩子，事件不会自行触发
        /// <summary>按下键盘按键</summary>
        public event EventHandler<KeyboardHookEventArgs> KeyPressed;

        /// <summary>鼠标单击</summary>
        public event EventHandler<MouseHookEventArgs> MouseClicked;
#pragma warning restore CS0067

        /// <summary>
        /// 启动钩子；返回的任务在钩子停止（Dispose）时完成。已在运行时返回同一个任务。
        /// </summary>
        public Task RunAsync()
        {
            lock (gate)
            {
                if (disposed)
                    throw new ObjectDisposedException(nameof(SimpleGlobalHook));
                // Unlike SharpHook, which hooks system input and raises KeyPressed and
                // MouseClicked from it, this stub installs no hook, so the task only waits for
                // Dispose.
                if (running == null || running.Task.IsCompleted)
                    running = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                return running.Task;
            }
        }

        /// <summary>
        /// 停止钩子并释放
        /// </summary>
        public void Dispose()
        {
            TaskCompletionSource<bool> toComplete;
            lock (gate)
            {
                disposed = true;
                toComplete = running;
            }
            toComplete?.TrySetResult(true);
        }
    }
}
