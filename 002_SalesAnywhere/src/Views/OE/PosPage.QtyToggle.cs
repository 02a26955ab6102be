/*
 * Builds a product card's tap handler that uses the image's visibility as its toggle state,
 * showing either the image or the quantity label and input, and moving keyboard focus to match.
 */
namespace SalesAnywhere.Views.OE
{
    using FFImageLoading.Forms;
    using System;
    using System.Threading.Tasks;
    using Object;
    using Xamarin.Forms;

    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Creates the tap handler that switches a product card between its image and its quantity input.
        /// </summary>
        EventHandler CreateQtyToggleHandler(CachedImage image, Label qtyLabel, Entry qtyInput)
        {
            // Captured by the returned closure, so the focus action is built on the first reveal
            // and reused on later taps of the same card.
            Action focusQtyInput = null;

            return async (s, e) =>
            {
                if (image.IsVisible)
                {
                    image.IsVisible = false;
                    qtyLabel.IsVisible = true;
                    qtyInput.IsVisible = true;

                    // A blank input is seeded with "0".
                    if (string.IsNullOrWhiteSpace(qtyInput.Text))
                        qtyInput.Text = "0";

                    if (focusQtyInput == null)
                    {
                        focusQtyInput = async () =>
                        {
                            // Waits briefly after the visibility change before focusing.
                            await Task.Delay(10);
                            qtyInput.Focus();
                        };
                    }

                    Device.BeginInvokeOnMainThread(focusQtyInput);
                }
                else
                {
                    image.IsVisible = true;
                    qtyLabel.IsVisible = false;
                    qtyInput.IsVisible = false;

                    // Moves focus off the now hidden input.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        GridViewItemGroup.Focus();
                    });
                }
            };
        }
    }
}
