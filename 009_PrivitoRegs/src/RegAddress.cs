namespace Privito.Regs
{
    /// <summary>
    /// 32-bit register address. Made from a uint explicitly; passes as a uint implicitly.
    /// </summary>
    public struct RegAddress
    {
        private readonly uint _value;

        public RegAddress(uint value)
        {
            _value = value;
        }

        public static explicit operator RegAddress(uint value) => new RegAddress(value);

        public static implicit operator uint(RegAddress address) => address._value;

        public override string ToString() => $"h{_value:X8}";
    }
}
