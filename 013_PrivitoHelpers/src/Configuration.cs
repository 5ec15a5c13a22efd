/*
 * Per-scope configuration objects, cached by scope name, with Root using a null scope.
 * UartBaudRate reads and writes CommunicationOptions.UartBaudRates under this instance's scope
 * key.
 */
using System.Collections.Generic;
using Privito.Communication;

namespace Privito.Helpers {
  public class Configuration {
    public static Configuration Root = new Configuration(null);
    private static Dictionary<string, Configuration> _instances = new Dictionary<string, Configuration>();

    private string _scope;

    private Configuration(string scope) {
      this._scope = scope;
    }

    public int UartBaudRate {
      get { return CommunicationOptions.UartBaudRates[this._scope]; }
      set { CommunicationOptions.UartBaudRates[this._scope] = value; }
    }

    public static Configuration Get(string scope) {
      // The lock makes check and create atomic, so concurrent callers get the same instance for a
      // scope.
      lock(_instances) {
        if(!_instances.ContainsKey(scope)){
          _instances[scope] = new Configuration(scope);
        }
        return _instances[scope];
      }
    }
  }
}
