/*
 * Contract that maps a file name to a file path.
 */
namespace SalesAnywhere.Interface
{
    public interface IFileStore
    {
        string GetFilePath(string fileName);
    }
}
