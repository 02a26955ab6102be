/*
 * Content page holding an optional back-button action and a bindable flag, false by default, for
 * switching that override on. Both setters ignore a value equal to the current one; otherwise they
 * store it and raise a property change.
 */
using System;
using Xamarin.Forms;

namespace SalesAnywhere.Object
{
    public class CustContentPage:ContentPage
    {
        private Action backButtonOverrideAction;

        public Action CustomBackButtonAction
        {
            get {
                return backButtonOverrideAction;
            }
            set
            {
                // Delegate equality compares target and method, so assigning an equivalent handler
                // raises nothing.
                if (Equals(backButtonOverrideAction, value))
                    return;

                backButtonOverrideAction = value;
                this.OnPropertyChanged("CustomBackButtonAction");
            }
        }

        public static readonly BindableProperty EnableBackButtonOverrideProperty =
            BindableProperty.Create("EnableBackButtonOverride", typeof(bool), typeof(CustContentPage), false);

        public bool EnableBackButtonOverride
        {
            get
            {
                return (bool)GetValue(EnableBackButtonOverrideProperty);
            }
            set
            {
                if (EnableBackButtonOverride == value)
                    return;

                SetValue(EnableBackButtonOverrideProperty, value);
                this.OnPropertyChanged("EnableBackButtonOverride");
            }
        }
    }
}
