using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Tools.Mvvm
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Inserts the item before the first one that compares greater, so a sorted collection
        /// stays sorted and equal items keep their order of arrival.
        /// </summary>
        public static void AddAndSort<T>(this ObservableCollection<T> collection, T item) where T : IComparable<T>
        {
            var index = 0;
            while (index < collection.Count && collection[index].CompareTo(item) <= 0)
            {
                index++;
            }

            collection.Insert(index, item);
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}
