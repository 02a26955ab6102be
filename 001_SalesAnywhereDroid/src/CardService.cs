/*
 * Launches a card.io scan from the current Forms activity and exposes the card it returns. The
 * result does not come back here. MainActivity.OnActivityResult stores it in the InfoShareHelper
 * singleton, and the getters read it from there. Until a scan returns data, or after Reset, both
 * getters return null.
 */
using System;
using SalesAnywhere.Droid;
using SalesAnywhere.Interface;
using Xamarin.Forms;
using Android.Content;
using Android.Runtime;
using Android.App;

namespace SalesAnywhere.Droid
{
    public class CardService : ICardService
    {

        /// <summary>
        /// Re-read from Forms.Context on every StartCapture. It is null when that context is not an
        /// Activity.
        /// </summary>
        Activity activity;

        public void StartCapture()
        {
            InitCardService();

            var intent = new Intent(activity, typeof(Card.IO.CardIOActivity));
            intent.PutExtra(Card.IO.CardIOActivity.ExtraRequireExpiry, false); // default: false
            intent.PutExtra(Card.IO.CardIOActivity.ExtraRequireCvv, false); // default: false
            intent.PutExtra(Card.IO.CardIOActivity.ExtraRequirePostalCode, false); // default: false
            intent.PutExtra(Card.IO.CardIOActivity.ExtraUseCardioLogo, true); // default: false
            intent.PutExtra(Card.IO.CardIOActivity.ExtraScanExpiry, true); // default: true
            // Request code 101. The scan result is delivered to MainActivity.OnActivityResult.
            activity.StartActivityForResult(intent, 101);
        }

        public void StartCapture(ICardServiceCallback callback)
        {
            // Android delivers the scan through the activity result instead of a callback.
            throw new NotSupportedException("Callback only works on iOS");
        }

        public string GetCardNumber()
        {
            // Null before any scan has returned data, or after Reset.
            if (InfoShareHelper.Instance.CardInfo == null)
            {
                return null;
            }

            return InfoShareHelper.Instance.CardInfo.CardNumber;
        }

        public string GetCardholderName()
        {
            if(InfoShareHelper.Instance.CardInfo == null)
            {
                return null;
            }

            return InfoShareHelper.Instance.CardInfo.CardholderName;
        }

        void InitCardService()
        {
            var context = Forms.Context;
            activity = context as Activity;
        }

        public void Reset()
        {
            // Clears the stored card so the next scan is not confused with an earlier one.
            InfoShareHelper.Instance.CardInfo = null;
        }
    }
}
