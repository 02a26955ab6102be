// Stand-in for Stripe.net (only 53.x is served, without these members): the card source and payment
// intent calls the app makes, answered here without any network. A confirmation answers UNPAID
// ("requires_payment_method", card_declined) unless a test's own call has set StripeStandIn.NextConfirmStatus
// (used once). "requires_action" sends the app to ReturnUrl with the intent's id and client secret, and the
// following Get settles the intent the same way.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Stripe
{
    /// <summary>
    /// Sources and Intents are static, so they outlive any service instance, and Decide clears
    /// NextConfirmStatus so that one setting governs one decision.
    /// </summary>
    public static class StripeStandIn
    {
        /// <summary>Status of the next decision (confirm, or Get of an intent that required action); tests only.</summary>
        public static string NextConfirmStatus;

        internal static readonly HashSet<string> Sources = new HashSet<string>();
        internal static readonly Dictionary<string, PaymentIntent> Intents = new Dictionary<string, PaymentIntent>();

        internal static void Decide(PaymentIntent intent)
        {
            intent.Status = NextConfirmStatus ?? "requires_payment_method";
            NextConfirmStatus = null;
            intent.LastPaymentError = intent.Status == "requires_payment_method"
                ? new StripeError { Code = "card_declined", Message = "Your card was declined." } : null;
        }
    }

    public static class StripeConfiguration
    {
        public static string ApiKey { get; set; }
    }

    public static class SourceType
    {
        public const string Card = "card";
    }

    public class CreditCardOptions
    {
        public string Number { get; set; }
        public int ExpYear { get; set; }
        public int ExpMonth { get; set; }
        public string Cvc { get; set; }
    }

    public class SourceOwnerOptions
    {
        public string Name { get; set; }
    }

    public class SourceCreateOptions
    {
        public string Type { get; set; }
        public CreditCardOptions Card { get; set; }
        public SourceOwnerOptions Owner { get; set; }
    }

    public class Source
    {
        public string Id { get; set; }
    }

    public class SourceService
    {
        public Task<Source> CreateAsync(SourceCreateOptions options)
        {
            var source = new Source { Id = "src_" + Guid.NewGuid().ToString("N") };
            StripeStandIn.Sources.Add(source.Id);
            return Task.FromResult(source);
        }
    }

    public class StripeError
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }

    public class PaymentIntentNextActionRedirectToUrl
    {
        public string Url { get; set; }
    }

    public class PaymentIntentNextAction
    {
        public PaymentIntentNextActionRedirectToUrl RedirectToUrl { get; set; }
    }

    public class PaymentIntent
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public PaymentIntentNextAction NextAction { get; set; }
        public StripeError LastPaymentError { get; set; }
    }

    public class PaymentIntentConfirmOptions
    {
        public string ClientSecret { get; set; }
        public string Source { get; set; }
        public string ReturnUrl { get; set; }
    }

    public class PaymentIntentGetOptions
    {
        public string ClientSecret { get; set; }
    }

    public class PaymentIntentService
    {
        /// <summary>
        /// Stripe.net sends this to the API and throws StripeException when it answers with an
        /// error such as a declined card or a missing source; here those come back in Status and
        /// LastPaymentError, and any id is accepted.
        /// </summary>
        public Task<PaymentIntent> ConfirmAsync(string id, PaymentIntentConfirmOptions options)
        {
            var intent = new PaymentIntent { Id = id };
            if (!StripeStandIn.Sources.Contains(options.Source ?? ""))
            {
                intent.Status = "requires_payment_method";
                intent.LastPaymentError = new StripeError { Code = "resource_missing", Message = "No such source: " + options.Source };
            }
            else
                StripeStandIn.Decide(intent);
            if (intent.Status == "requires_action")
                intent.NextAction = new PaymentIntentNextAction { RedirectToUrl = new PaymentIntentNextActionRedirectToUrl {
                    Url = options.ReturnUrl + "?payment_intent=" + id + "&client_secret=" + options.ClientSecret } };
            StripeStandIn.Intents[id] = intent;
            return Task.FromResult(intent);
        }

        public PaymentIntent Get(string id, PaymentIntentGetOptions options)
        {
            // Stripe.net throws StripeException for an unknown id.
            if (!StripeStandIn.Intents.TryGetValue(id, out var intent))
                throw new InvalidOperationException("No such payment_intent: " + id);
            if (intent.Status == "requires_action")
            {
                StripeStandIn.Decide(intent);
                intent.NextAction = null;
            }
            return intent;
        }
    }
}
