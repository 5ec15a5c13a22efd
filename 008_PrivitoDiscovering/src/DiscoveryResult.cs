/*
 * Read-only pair of a name and an untyped value, one for each entry in
 * DiscoveryResults.Properties.
 */
namespace Privito.Discovering {
	public class DiscoveryResult {
		public string Name { get; }

		public object Value { get; }

		public DiscoveryResult(string name, object value) {
			Name = name;
			Value = value;
		}
	}
}
