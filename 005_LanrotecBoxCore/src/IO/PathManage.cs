namespace Lanrotec.Box.Core.IO
{
    /// <summary>
    /// 管理文件或是文件夹的路径，这是派生出来的类
    /// </summary>
    public class PathManage : Lanrotec.Core.IO.PathManage
    {
        static PathManage()
        {
        }

    }
}
