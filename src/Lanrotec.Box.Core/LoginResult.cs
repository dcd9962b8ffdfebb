using Lanrotec.Box.Data;
using Lanrotec.Core;
namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 登录结果
    /// </summary>
    public class LoginResult
    {
        /// <summary>
        /// 当前登录的人
        /// </summary>
        public User User;

        /// <summary>
        /// 结果消息
        /// </summary>
        public string Message;

        /// <summary>
        /// 状态
        /// </summary>
        public LoginResultFlag Flag;
    }
}
