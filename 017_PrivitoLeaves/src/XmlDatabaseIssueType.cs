/*
 * Severity levels for issues found in the XML database.
 */
namespace Privito.Leaves {
	public enum XmlDatabaseIssueType {
		Fatal,
		Error,
		Warning
	}
}
