/*
 * Hosts one ITabPage at a time as its Content and keeps back/forward history. Pages are registered
 * by name, either as instances or as factories that GetPage runs once and then caches. Navigate,
 * GoBack and GoForward move TabNavigateInfo records between Current and the two stacks, and each
 * ends in Show. Show swaps the content, refreshes the optional back and forward buttons, and then
 * calls the page's continuation with the record's parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EControl.Controls.TabFrame.Interface;
using EControl.Infos;

namespace EControl.Controls.TabFrame;

/// <summary>
/// 页面框架：按名称注册页面、按名称带参数导航，并保存后退/前进记录
/// </summary>
public class TabFrameControl : ContentControl
{
    private readonly Dictionary<string, ITabPage> _pages = new();
    /// <summary>
    /// Once a factory has run, its page is cached in _pages; the factory stays here, but GetPage
    /// finds the cached page first.
    /// </summary>
    private readonly Dictionary<string, Func<ITabPage>> _pageCreators = new();
    private readonly Stack<TabNavigateInfo> _backStack = new();
    private readonly Stack<TabNavigateInfo> _forwardStack = new();
    private ButtonBase _goBackControl;
    private ButtonBase _goForwardControl;

    /// <summary>
    /// 当前显示的页面
    /// </summary>
    public ITabPage CurrentPage { get; private set; }

    /// <summary>
    /// 当前的导航记录
    /// </summary>
    public TabNavigateInfo Current { get; private set; }

    /// <summary>
    /// 是否可以后退
    /// </summary>
    public bool CanGoBack => _backStack.Count > 0;

    /// <summary>
    /// 是否可以前进
    /// </summary>
    public bool CanGoForward => _forwardStack.Count > 0;

    /// <summary>
    /// 后退按钮：点击时后退，IsEnabled 随 <see cref="CanGoBack"/> 变化
    /// </summary>
    public ButtonBase GoBackControl
    {
        get => _goBackControl;
        set
        {
            // The handler is detached from the old button, so a replaced button no longer drives
            // navigation.
            if (_goBackControl != null) _goBackControl.Click -= GoBackControl_Click;
            _goBackControl = value;
            if (value != null) value.Click += GoBackControl_Click;
            UpdateControls();
        }
    }

    /// <summary>
    /// 前进按钮：点击时前进，IsEnabled 随 <see cref="CanGoForward"/> 变化
    /// </summary>
    public ButtonBase GoForwardControl
    {
        get => _goForwardControl;
        set
        {
            if (_goForwardControl != null) _goForwardControl.Click -= GoForwardControl_Click;
            _goForwardControl = value;
            if (value != null) value.Click += GoForwardControl_Click;
            UpdateControls();
        }
    }

    /// <summary>
    /// 注册页面（以 <see cref="ITabPage.Name"/> 为名称，同名则替换）
    /// </summary>
    public void AddPage(ITabPage page)
    {
        ArgumentNullException.ThrowIfNull(page);
        _pages[page.Name] = page;
    }

    /// <summary>
    /// 注册页面，首次导航到该名称时才创建
    /// </summary>
    /// <param name="name">页面名称</param>
    /// <param name="creator">创建页面</param>
    public void AddPage(string name, Func<ITabPage> creator)
    {
        ArgumentNullException.ThrowIfNull(creator);
        // Removing any cached instance makes the next lookup run the new factory, even when the
        // name had already been created.
        _pages.Remove(name);
        _pageCreators[name] = creator;
    }

    /// <summary>
    /// 取已注册的页面（按需创建），未注册时返回 null
    /// </summary>
    public ITabPage GetPage(string name)
    {
        if (_pages.TryGetValue(name, out var page)) return page;
        if (!_pageCreators.TryGetValue(name, out var creator)) return null;
        page = creator();
        _pages[name] = page;
        return page;
    }

    /// <summary>
    /// 导航到页面：当前记录进入后退记录，清空前进记录，显示页面并以 <paramref name="parameter"/> 调用其 <see cref="ITabPage.NavigateContinueWithInvoke"/>。
    /// 与当前记录相同（同一页面、相等参数）时不新增记录，只再次调用
    /// </summary>
    /// <param name="name">页面名称</param>
    /// <param name="parameter">导航参数</param>
    public void Navigate(string name, object parameter = null)
    {
        // The name is checked, and a lazy page created, before history is touched, so an unknown
        // name leaves both stacks unchanged.
        if (GetPage(name) == null) throw new ArgumentException($"页面“{name}”未注册。", nameof(name));
        var info = new TabNavigateInfo(name, parameter);
        // Records compare by value: the same page name and an Equals-equal parameter count as the
        // same record. E.g. navigating to ("Home", null) while on ("Home", null) adds no history
        // and only runs the continuation again. The very first navigation has no Current, so
        // nothing is pushed.
        if (Current != null && Current != info)
        {
            _backStack.Push(Current);
            _forwardStack.Clear();
        }
        Show(info);
    }

    /// <summary>
    /// 后退到上一条记录，当前记录进入前进记录
    /// </summary>
    public void GoBack()
    {
        if (!CanGoBack) return;
        if (Current != null) _forwardStack.Push(Current);
        Show(_backStack.Pop());
    }

    /// <summary>
    /// 前进到下一条记录，当前记录进入后退记录
    /// </summary>
    public void GoForward()
    {
        if (!CanGoForward) return;
        if (Current != null) _backStack.Push(Current);
        Show(_forwardStack.Pop());
    }

    /// <summary>
    /// 清空后退与前进记录（当前页面不变）
    /// </summary>
    public void ClearHistory()
    {
        _backStack.Clear();
        _forwardStack.Clear();
        UpdateControls();
    }

    /// <summary>
    /// 清空前进记录
    /// </summary>
    public void ClearForwardHistory()
    {
        _forwardStack.Clear();
        UpdateControls();
    }

    private void Show(TabNavigateInfo info)
    {
        // The page is looked up again by name, so when a name has been registered again,
        // revisiting an old record shows the newer page.
        var page = GetPage(info.PageName);
        Current = info;
        CurrentPage = page;
        Content = page;
        // The buttons are updated before the continuation runs, so if the continuation navigates
        // again, the buttons end up reflecting that later navigation.
        UpdateControls();
        page.NavigateContinueWithInvoke?.Invoke(info.Parameter);
    }

    private void UpdateControls()
    {
        if (_goBackControl != null) _goBackControl.IsEnabled = CanGoBack;
        if (_goForwardControl != null) _goForwardControl.IsEnabled = CanGoForward;
    }

    private void GoBackControl_Click(object sender, RoutedEventArgs e) => GoBack();

    private void GoForwardControl_Click(object sender, RoutedEventArgs e) => GoForward();
}
