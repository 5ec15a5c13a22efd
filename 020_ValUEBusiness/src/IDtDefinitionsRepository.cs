/*
 * Returns the XSD text stored under a given id.
 */
namespace ValUE.Business
{
    public interface IDtDefinitionsRepository
    {
        string GetXsd(string id);
    }
}
