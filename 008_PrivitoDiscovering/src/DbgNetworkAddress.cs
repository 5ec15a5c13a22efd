/*
 * The private constructor leaves Value as the only instance, so comparisons fall back to reference
 * identity.
 */
namespace Privito.Discovering
{
    public class DbgNetworkAddress : NetworkAddress
    {
        #region Value
        private DbgNetworkAddress() { }
        public static readonly DbgNetworkAddress Value = new DbgNetworkAddress();
        #endregion

    }
}
