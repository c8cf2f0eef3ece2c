/*
 * Converts between ints and enum values and counts an enum's declared values.
 */
namespace Y3.Utils
{
    using System;

    public class EnumUtil
    {
        /// <summary>
        /// int値を列挙型Tの値に変換する。
        /// </summary>
        /// <param name="index">変換するint値</param>
        public static T GetTypeFormInt<T>(int index)
        {
            // Enum.ToObject also accepts ints that match no declared member and returns them
            // unchecked.
            return (T)Enum.ToObject(typeof(T), index);
        }

        /// <summary>
        /// enum型の要素数を返す
        /// </summary>
        public static int GetLength<T>()
        {
            return Enum.GetValues(typeof(T)).Length;
        }
    }
}
