/*
 * A configuration with no keys, where every lookup returns null.
 */
namespace Privito.Discovering
{
    public class EmptyConfig : IConfig
    {
        public static readonly EmptyConfig Instance = new EmptyConfig();

        public string this[string key] => null;
    }
}
