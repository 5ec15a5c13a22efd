/*
 * Wraps a sequence of IBank objects in a list that can be counted, indexed and enumerated. The
 * list is built once in the constructor, and this class offers no way to add or remove items
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Abstractions
{
    public class BankCollection : IEnumerable<IBank>
    {
        private readonly List<IBank> _banks;

        public BankCollection(IEnumerable<IBank> chips)
        {
            // A null argument gives an empty collection instead of throwing. ToList copies the
            // items, so later changes to the source sequence are not seen here.
            _banks = chips?.ToList() ?? new List<IBank>();
        }

        public IBank this[int index]
        {
            get
            {
                // Only an index at or past Count raises ArgumentException here. A negative index
                // passes this check and reaches the List indexer instead.
                if (_banks.Count <= index)
                {
                    throw new ArgumentException($"There is no bank at index {index}");
                }

                return _banks[index];
            }
        }

        public int Count => _banks.Count;

        public IEnumerator<IBank> GetEnumerator() => _banks.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _banks.GetEnumerator();
    }
}
