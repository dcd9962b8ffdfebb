namespace Lanrotec.Box.Data
{
    public static class Const
    {
        /// <summary>
        /// 以它结尾的文件编号，打开时提取码后加 "~"；只含编号中不会出现的字符
        /// </summary>
        public const string TargetV2FileKey = "~v";
    }
}
