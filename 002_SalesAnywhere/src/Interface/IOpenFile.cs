/*
 * Contract that opens the file at a given path.
 */
namespace SalesAnywhere.Interface
{
    public interface IOpenFile
    {
        void OpenFilePath(string filePath);
    }
}
