/*
 * Plain width and height pair; both stay zero until set.
 */
namespace eVideo.Data.Model;

/// <summary>
/// 记住的窗口大小
/// </summary>
public class WindowSize
{
    public double Width { get; set; }

    public double Height { get; set; }
}
