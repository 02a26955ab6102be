/*
 * Shows a popup where the user draws a signature. On confirm, it stores the signature as a Base64
 * PNG string in Utility.SignString, sets Utility.IsSigned, closes the popup and then calls
 * PostTask on the page that opened it. The constructor used records that caller in fromWhere,
 * which both OnClose and ConfirmSignature check to choose which page to call. The page is its own
 * binding context, so IsSkipButtonVisible and SkipButtonWidth raise PropertyChanged for the XAML
 * bindings.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Functional;
using SignaturePad.Forms;


namespace SalesAnywhere.Views.OE
{



    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class SignaturePage : Rg.Plugins.Popup.Pages.PopupPage, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        CustomerItem custItemPage;
        PosPage posPage;
        const int fromCustItemPage = 1;
        const int fromposPage = 2;
        /// <summary>
        /// Stays 0 when the parameterless constructor is used, so neither caller is called on close
        /// or confirm.
        /// </summary>
        int fromWhere;

        public bool SignatureRequired;

        private bool _isSkipButtonVisible;
        public bool IsSkipButtonVisible
        {
            get { return _isSkipButtonVisible; }
            set
            {
                if (_isSkipButtonVisible == value)
                    return;

                _isSkipButtonVisible = value;
                OnPropertyChanged(nameof(IsSkipButtonVisible));
            }
        }

        private GridLength _skipButtonWidth;
        public GridLength SkipButtonWidth
        {
            get { return _skipButtonWidth; }
            set
            {
                if (EqualityComparer<GridLength>.Default.Equals(_skipButtonWidth, value))
                    return;

                _skipButtonWidth = value;
                OnPropertyChanged(nameof(SkipButtonWidth));
            }
        }

        public SignaturePage()
		{
		    InitializeComponent();
            ConfirmButton.Clicked += ConfirmSignature;
            // The 0 converts implicitly to a zero-width absolute GridLength, collapsing the skip
            // column while IsSkipButtonVisible hides the button.
            SkipButtonWidth = 0;
            IsSkipButtonVisible = false;

            BindingContext = this;
		}

        public SignaturePage(CustomerItem aPage)
        {
            InitializeComponent();
            ConfirmButton.Clicked += ConfirmSignature;
            custItemPage = aPage;
            fromWhere = fromCustItemPage;
            SkipButtonWidth = 0;
            IsSkipButtonVisible = false;

            BindingContext = this;
        }

        public SignaturePage(PosPage pPage)
        {
            InitializeComponent();
            ConfirmButton.Clicked += ConfirmSignature;
            posPage = pPage;
            fromWhere = fromposPage;
            SkipButtonWidth = 0;
            IsSkipButtonVisible = false;

            BindingContext = this;
        }

        private async void OnClose(object sender, EventArgs e)
        {
            // Only a PosPage caller has its post button re-enabled when the popup is dismissed
            // this way; a CustomerItem caller gets no call.
            if(fromWhere == fromposPage){
                posPage.EnabledPostButton();
            }                  
			await PopupNavigation.Instance.PopAsync(true);
        }

        private async void ConfirmSignature(object sender, EventArgs e)
        {
            // The strokes are rendered black on white as PNG; if the stream is null, Utility is
            // left unchanged and the popup stays open.
            Stream stream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, Color.Black, Color.White);
            if (stream != null)
            {
                using (MemoryStream memory = new MemoryStream ())
                {
                    stream.CopyTo (memory);
                    var bytes = memory.ToArray ();
                    stream.Position = 0;
                    Utility.SignString = Convert.ToBase64String(bytes);
                }
                Utility.IsSigned = true;

                // The popup is removed before PostTask runs, so the caller posts with the
                // signature already stored in Utility.
                await PopupNavigation.Instance.PopAsync(true);

                if(fromWhere == fromCustItemPage){
                    await custItemPage.PostTask();
                }else if(fromWhere == fromposPage){

                
                    await posPage.PostTask();
                }
            }
        }
	}
}
