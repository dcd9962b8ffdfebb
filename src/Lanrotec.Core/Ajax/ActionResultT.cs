namespace Lanrotec.Core.Ajax
{
    /// <summary>
    /// 带类型数据的结果
    /// </summary>
    public class ActionResult<T> : ActionResult
    {
        public ActionResult()
        {
        }

        public ActionResult(T data) : base(data)
        {
        }

        public new T Data
        {
            // If the stored data is null or not a T, returns default(T) instead of throwing.
            get { return base.Data is T ? (T)base.Data : default(T); }
            set { base.Data = value; }
        }

        public static ActionResult<T> Success(T data)
        {
            return new ActionResult<T>(data);
        }

        public static new ActionResult<T> Success()
        {
            // No data is set, so Data reads default(T).
            return new ActionResult<T> { success = true };
        }

        public static new ActionResult<T> Faild(string msg = null)
        {
            return new ActionResult<T> { success = false, msg = msg };
        }
    }
}
