namespace EControl.Infos;

/// <summary>
/// 一条导航记录：页面名称与导航参数
/// </summary>
/// <param name="PageName">页面名称</param>
/// <param name="Parameter">导航参数</param>
public sealed record TabNavigateInfo(string PageName, object Parameter);
