/*
 * Carries one login outcome: the user, a message and a result flag.
 */
using Lanrotec.BaseCenter.Data;
using Lanrotec.Core;

namespace Lanrotec.BaseCenter.Core
{
    public class LoginResult
    {
        public User User;
        public string Message;
        public LoginResultFlag Flag;
    }
}
