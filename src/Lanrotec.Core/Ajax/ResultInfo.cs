namespace Lanrotec.Core.Ajax
{
    /// <summary>
    /// 一个值与其说明
    /// </summary>
    public class ResultInfo<T>
    {
        public T Value { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// Returns this so the call can be chained. CheckAuthority in BaseHandler treats a false
        /// Value as denial.
        /// </summary>
        public ResultInfo<T> SetValues(T value, string message = null)
        {
            Value = value;
            Message = message;
            return this;
        }
    }
}
