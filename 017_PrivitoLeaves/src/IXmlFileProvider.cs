/*
 * Reads XML text by path and checks whether a path exists.
 */
namespace Privito.Leaves {
	public interface IXmlFileProvider {
		string Load(string path);
		bool Exists(string path);
	}
}
