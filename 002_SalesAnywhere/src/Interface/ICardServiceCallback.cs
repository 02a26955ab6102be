/*
 * Callback with one method, Captured, passed to ICardService.StartCapture.
 */
namespace SalesAnywhere.Interface
{
    public interface ICardServiceCallback
    {
        void Captured();

    }
}
