/*
 * Wraps log text in its own type; ToString and the implicit conversion to string both return the
 * wrapped text unchanged.
 */
namespace Privito.Discovering {
	public class DiscoveryLogMessage {
		private string _message;

		public DiscoveryLogMessage(string message) {
			_message = message;
		}

		public static DiscoveryLogMessage New(string message) {
			return new DiscoveryLogMessage(message);
		}

		public override string ToString() {
			return _message;
		}

		public static implicit operator string(DiscoveryLogMessage value) {
			return value.ToString();
		}
	}
}
