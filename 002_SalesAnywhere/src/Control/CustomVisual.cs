/*
 * Empty marker class implementing IVisual, with no members of its own.
 */
namespace SalesAnywhere.Control
{
    public class CustomVisual : Xamarin.Forms.IVisual
    {
    }
}
