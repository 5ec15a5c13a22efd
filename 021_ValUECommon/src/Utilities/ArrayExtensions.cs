using System;

namespace ValUE.Common.Utilities
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Copies length items starting at start into a new array.
        /// </summary>
        public static T[] SubArray<T>(this T[] array, int start, int length)
        {
            var result = new T[length];
            Array.Copy(array, start, result, 0, length);
            return result;
        }
    }
}
