/*
 * Contract for an async share taking title, message, content, customer email and file paths.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SalesAnywhere.Interface
{
    public interface IShare
    {
      Task Show(string title, string message, string MainContent, string Customer_Email, List<string> filePath);
    }
}
