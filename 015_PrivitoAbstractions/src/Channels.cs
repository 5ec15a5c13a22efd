using System;
using System.Linq;

namespace Privito.Abstractions
{
    /// <summary>
    /// One value for each of the four channels A to D.
    /// </summary>
    public class Channels<T>
    {
        readonly T[] _values = new T[4];

        public Channels()
        {
        }

        public Channels(T a, T b, T c, T d) : this(new[] { a, b, c, d })
        {
        }

        /// <summary>
        /// The same value on every channel.
        /// </summary>
        public Channels(T value) : this(value, value, value, value)
        {
        }

        /// <summary>
        /// Takes up to four values; missing channels keep the default value.
        /// </summary>
        public Channels(T[] values)
        {
            Array.Copy(values, _values, Math.Min(values.Length, 4));
        }

        public T this[int index]
        {
            get => _values[index];
            set => _values[index] = value;
        }

        public T ChannelA { get => _values[0]; set => _values[0] = value; }
        public T ChannelB { get => _values[1]; set => _values[1] = value; }
        public T ChannelC { get => _values[2]; set => _values[2] = value; }
        public T ChannelD { get => _values[3]; set => _values[3] = value; }

        public T[] Values => _values.ToArray();

        public Channels<U> Convert<U>(Func<T, U> convert) => new Channels<U>(_values.Select(convert).ToArray());

        /// <summary>
        /// True when a channel holds null or a NaN number.
        /// </summary>
        public bool HasNullOrNanValue => _values.Any(x => x == null || x is double d && double.IsNaN(d) || x is float f && float.IsNaN(f));

        public override string ToString() => string.Join(", ", _values);
    }
}
