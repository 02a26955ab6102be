/*
 * Waits about five milliseconds asynchronously, then focuses the given element once the await
 * resumes.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SalesAnywhere.Model.Functional
{
    public static class VEHelper
    {
        public static async Task SetFocus(VisualElement ve) {
            await Task.Run(() => Task.Delay(5));
            ve.Focus();
        }

    }
}
