/*
 * Wraps chips in a read-only collection indexed by position, by top-level network address, or by
 * the local flag; the constructor copies the source into its own list.
 */
using Privito.Discovering;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace ValUE.Business
{
    public class ChipCollection : IEnumerable<Chip>
    {
        private readonly List<Chip> _chips;

        public ChipCollection(IEnumerable<Chip> chips)
        {
            // A null source gives an empty collection instead of failing.
            _chips = chips?.ToList() ?? new List<Chip>();
        }

        public Chip this[int index]
        {
            get
            {
                // Indexes at or beyond Count raise ArgumentException; with three chips, index 3
                // throws.
                if (_chips.Count <= index)
                    throw new System.ArgumentException(string.Format("There is no chip at index {0}", index));

                return _chips[index];
            }
        }

        public Chip this[NetworkAddress address]
        {
            // Returns the default when no top-level chip has this address, and throws if several
            // do.
            get { return _chips.SingleOrDefault(x => x.IsTopLevel && x.Address == address); }
        }

        public int Count
        {
            get { return _chips.Count; }
        }

        public Chip Local
        {
            // Same rule as the address lookup: the default if none is local, an exception if more
            // than one is.
            get { return _chips.SingleOrDefault(x => x.IsLocal); }
        }

        public IEnumerator<Chip> GetEnumerator()
        {
            return _chips.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _chips.GetEnumerator();
        }
    }
}
