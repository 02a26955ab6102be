/*
 * Routing effect resolved through the fixed effect identifier given to the base constructor.
 */
using Xamarin.Forms;

namespace SalesAnywhere.Control
{
    public class NumericEntryAccessoryViewEffect : RoutingEffect
    {
        public NumericEntryAccessoryViewEffect() : base("CylaLix.NumericEntryAccessoryViewEffect")
        {
        }
    }
}
