/*
 * Adds an extension on Data.File that returns its Path unchanged.
 */
namespace Lanrotec.Box.Uploader
{
    public static class ExFile
    {
        public static string GetPathAndName( this Data.File file)
        {
            // 存储中的位置与名称：存储目录/年月/文件编号
            return file.Path;
        }

    }

    
}
