/*
 * Generic holders for one to four values of caller-chosen types, each value kept in a private
 * field and read or written through a matching property F1 to F4.
 */
namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 自定一类 
    /// </summary>
    public class EntityCustom<T1>
    {
        /// <summary>
        /// 泛型类型自定义的数据
        /// </summary>
        T1 firstValue;

        /// <summary>
        /// 扩展字段
        /// </summary>
        public T1 F1 { get { return firstValue; } set { firstValue = value; } }
    }

    /// <summary>
    /// 可以携带2个自定义参数的数据模型
    /// </summary>
    public class EntityCustom<T1, T2>
    {
        /// <summary>
        /// Fields hold their type's default, such as null or zero, until assigned; nothing checks
        /// the values that get assigned.
        /// </summary>
        T1 firstValue;
        T2 secondValue;

        public T1 F1 { get { return firstValue; } set { firstValue = value; } }
        public T2 F2 { get { return secondValue; } set { secondValue = value; } }
    }

    /// <summary>
    /// 可以携带3个自定义参数的数据模型
    /// </summary>
    public class EntityCustom<T1, T2, T3>
    {
        T1 firstValue;
        T2 secondValue;
        T3 thirdValue;

        /// <summary>
        /// Accessors pass values straight through without validation, so a read returns whatever
        /// was last assigned.
        /// </summary>
        public T1 F1 { get { return firstValue; } set { firstValue = value; } }
        public T2 F2 { get { return secondValue; } set { secondValue = value; } }
        public T3 F3 { get { return thirdValue; } set { thirdValue = value; } }
    }

    /// <summary>
    /// 可以携带4个自定义参数的数据模型
    /// </summary>
    public class EntityCustom<T1, T2, T3, T4>
    {
        /// <summary>
        /// Each arity is a separate class with no shared base besides object, so a four-value
        /// holder cannot stand in for a smaller one.
        /// </summary>
        T1 firstValue;
        T2 secondValue;
        T3 thirdValue;
        T4 fourthValue;

        public T1 F1 { get { return firstValue; } set { firstValue = value; } }
        public T2 F2 { get { return secondValue; } set { secondValue = value; } }
        public T3 F3 { get { return thirdValue; } set { thirdValue = value; } }
        public T4 F4 { get { return fourthValue; } set { fourthValue = value; } }
    }
}
