/*
 * A value-type key made of two Type references in a set order, equal only when both positions
 * match.
 */
using System;

namespace TypePairs
{
    /// <summary>
    /// 一个缓存键，介绍使用指定的两个类型的特定序列化方法的依据。
    /// 这两个类型之间的指定方向很重要。
    /// 这是一个值类型，因为这意味着构造函数执行更快，并且当我们执行
    /// 字典查找时不会产生垃圾。
    /// </summary>
    readonly struct TypePair : IEquatable<TypePair>
    {

        private readonly Type firstType;
        private readonly Type secondType;

        public TypePair(Type type1, Type type2) {
            firstType = type1;
            secondType = type2;
        }

        public override int GetHashCode() {
            // XOR is symmetric, so (A,B) and (B,A) hash alike and only Equals tells them apart. A
            // null type adds 0.
            return (firstType != null ? firstType.GetHashCode() : 0) ^ (secondType != null ? secondType.GetHashCode() : 0);
        }

        public override bool Equals(object value) {
            // Boxed values of another type are never equal to a TypePair.
            return value is TypePair && Equals((TypePair)value);
        }

        public bool Equals(TypePair other) {
            return firstType == other.firstType && secondType == other.secondType;
        }
    }
}
