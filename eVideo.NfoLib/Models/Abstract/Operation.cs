namespace eVideo.NfoLib.Models.Abstract;

/// <summary>
/// Base contract for NFO read and write; each call reports success as a bool.
/// </summary>
public abstract class Operation
{

    /// <summary>
    /// 解析路径
    /// </summary>
    public abstract bool ParseNfo(string path);

    /// <summary>
    /// 保存到路径
    /// </summary>
    public abstract bool SaveNfo(string path);

}
