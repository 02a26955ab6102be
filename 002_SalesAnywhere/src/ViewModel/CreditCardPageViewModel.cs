/*
 * Bindable holder for credit-card entry fields plus an amount and a currency. Each setter returns
 * early when the new value equals the stored one, comparing strings ordinally and Amount with ==.
 * Otherwise it stores the value and raises PropertyChanged named after the property.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SalesAnywhere.ViewModel
{
    public class CreditCardPageViewModel : INotifyPropertyChanged
    {
        string cardNumber;

        public string CardNumber
        {
            get => cardNumber;
            set
            {
                // Ordinal comparison is case-sensitive: "abc" to "ABC" notifies, while null to
                // null does not.
                if (string.Equals(cardNumber, value, StringComparison.Ordinal))
                    return;

                cardNumber = value;
                OnPropertyChanged();
            }
        }

        string cardCvc;

        public string CardCvc
        {
            get => cardCvc;
            set
            {
                if (string.Equals(cardCvc, value, StringComparison.Ordinal))
                    return;

                cardCvc = value;
                OnPropertyChanged();
            }
        }

        string cardExpirationDate;

        public string CardExpirationDate
        {
            get => cardExpirationDate;
            set
            {
                if (string.Equals(cardExpirationDate, value, StringComparison.Ordinal))
                    return;

                cardExpirationDate = value;
                OnPropertyChanged();
            }
        }

        double amount;

        public double Amount
        {
            get => amount;
            set
            {
                // NaN never equals itself, so assigning NaN notifies every time.
                if (amount == value)
                    return;

                amount = value;
                OnPropertyChanged();
            }
        }

        string currency;

        public string Currency
        {
            get => currency;
            set
            {
                if (string.Equals(currency, value, StringComparison.Ordinal))
                    return;

                currency = value;
                OnPropertyChanged();
            }
        }

        string name;

        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;

                name = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both values pass through the setters; an amount of 0 or a null currency matches the
        /// defaults and returns early, which leaves the same result.
        /// </summary>
        public CreditCardPageViewModel(double amount, string currency)
        {
            Amount = amount;
            Currency = currency;
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, for example "CardCvc" from that
        /// setter.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
