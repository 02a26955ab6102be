/*
 * Bindable holder for a selected company that raises PropertyChanged when SelectedCompany changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SalesAnywhere.ViewModel
{
    public class LoginViewModel : INotifyPropertyChanged
    {
        private Model.Class.Company selectedCompany;
        public Model.Class.Company SelectedCompany
        {
            get { return selectedCompany; }
            set
            {
                // Uses Company's != operator, which compares references unless that type overloads
                // it.
                if (selectedCompany != value)
                {
                    selectedCompany = value;
                    OnPropertyChanged(nameof(SelectedCompany));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual, so a subclass can react to or extend each notification.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    
    }
}
