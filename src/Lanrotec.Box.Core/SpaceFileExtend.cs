
/// <summary>
/// 文件的扩展方法
/// </summary>
public static class SpaceFileExtend
{
    /// <summary>
    /// 初始化
    /// </summary>
    public static void Init(this Lanrotec.Box.Data.SpaceFile spaceFile)
    {
    }
}
