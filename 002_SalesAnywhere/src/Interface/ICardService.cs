/*
 * Contract to capture a card, read its number and holder name, and reset.
 */
namespace SalesAnywhere.Interface
{
    public interface ICardService
    {
        void StartCapture();
        void StartCapture(ICardServiceCallback callback);
        string GetCardNumber();
        string GetCardholderName();

        void Reset();
    }
}
