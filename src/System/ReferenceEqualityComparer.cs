/**
 * @file ReferenceEqualityComparer.cs
 * @brief 参照が等しいかだけを見る比較用のクラス
 *
 * 通常のEqualityComparerが値で比較するのに対し、このクラスはインスタンスの参照で比較する。
 * そのため、値が全く同じオブジェクトであっても、同一のオブジェクトでない場合にはfalseが返される。
 */
using System.Collections.Generic;

namespace System
{
    /**
     * @class ReferenceEqualityComparer
     * @brief 参照が等しいかだけを見る比較用のクラス
     */
    public class ReferenceEqualityComparer : EqualityComparer<object>
    {
        /**
         * @brief 比較関数
         * @param x  比較対象A
         * @param y  比較対象B
         * @return 参照が等しい場合のみ、trueが返される
         */
        public override bool Equals(object x, object y)
        {
            return object.ReferenceEquals(x, y);
        }

        /**
         * @brief ハッシュ関数
         */
        public override int GetHashCode(object obj)
        {
            // Equal references always give equal hashes, so this stays consistent with Equals.
            // Null hashes to 0.
            if (obj == null) return 0;
            return obj.GetHashCode();
        }
    }
}
