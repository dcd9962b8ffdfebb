/*
 * Static helper class whose one method takes the content string for a two-dimensional code.
 */
using System.Drawing.Imaging;
using System.Web;

namespace Lanrotec.Box.Core
{
    public class Common
    {
        #region 获取二维码方法

        /// <summary>
        /// 生成二维码方法
        /// </summary>
        /// <param name="content">二维码内容</param>
        public static void WriteTwoDimensionalCode(string content)
        {
        }
        #endregion
    }
}
