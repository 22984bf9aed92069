// 替身（stand-in）：SharpHook 包（程序集 SharpHook，命名空间 SharpHook、SharpHook.Native）的事件参数与事件数据，
// 只含 GlobalHook 读取的成员（键盘 Data.KeyCode，鼠标 Data.X / Data.Y）。
using System;
using SharpHook.Native;

namespace SharpHook
{
    /// <summary>键盘钩子事件参数</summary>
    public sealed class KeyboardHookEventArgs : EventArgs
    {
        public KeyboardHookEventArgs(KeyboardEventData data) => Data = data;

        /// <summary>键盘事件数据</summary>
        public KeyboardEventData Data { get; }
    }

    /// <summary>鼠标钩子事件参数</summary>
    public sealed class MouseHookEventArgs : EventArgs
    {
        public MouseHookEventArgs(MouseEventData data) => Data = data;

        /// <summary>鼠标事件数据</summary>
        public MouseEventData Data { get; }
    }
}

namespace SharpHook.Native
{
    /// <summary>键盘事件数据</summary>
    public struct KeyboardEventData
    {
        /// <summary>虚拟键码</summary>
        public KeyCode KeyCode;
    }

    /// <summary>鼠标事件数据（屏幕坐标，物理像素）</summary>
    public struct MouseEventData
    {
        public short X;
        public short Y;
    }

    /// <summary>虚拟键码（只列出程序用到的媒体键）</summary>
    public enum KeyCode : ushort
    {
        VcUndefined = 0,
        VcMediaPrevious = 0xE010,
        VcMediaNext = 0xE019,
        VcMediaPlay = 0xE022,
        VcMediaStop = 0xE024,
    }
}
