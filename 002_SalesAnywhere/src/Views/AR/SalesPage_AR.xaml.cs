using SalesAnywhere.Interface;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.AR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesPage_AR : Object.CustContentPage
    {
        ProgressHelper progress;

        private readonly string pdfDirectory = string.Format("{0}/output", Setting.BaseUrl);
        string pdfFileName;
        string pdfFullPath;


        Scanner scanner;

        bool check_download = false;
        string reportFilePathOnLocal;
        IDownloader downloader = DependencyService.Get<IDownloader>();
        IOpenFile openfile;
        IShare share;

        double width, height;
        public SalesPage_AR()
        {
            InitializeComponent();

            progress = new ProgressHelper(this);

            //Do some init here
            Sale.invoice = null;
            Sale.invInfo = new InvoiceInfo();
            Sale.isVoided = false;
            Sale.tax = 0;
            errMsg = "";

            // start the scanner timer
            scanner = new Scanner(this);
            scanner.ScanResult += Scanner_ScanResult;

            // Add seleceted event
            SaleItemList_phone.ItemSelected += SaleItemList_ItemSelected;
            SaleItemList_tablet.ItemSelected += SaleItemList_ItemSelected;

            // Use associated properties rather than binding
            CustomerName.Text = Utility.selectedCustomer.customerName;
            CustomerCurrency.Text = Utility.selectedCustomer.currency;

            // Button action mapping
            Tablet_PostButton.Clicked += PostButtonClicked;
            Tablet_ViewButton.Clicked += ViewButtonClicked;
            Tablet_ShareButton.Clicked += ShareButtonClicked;
            Tablet_PaymentButton.Clicked += PaymentButtonClicked;
            Tablet_VoidButton.Clicked += VoidButton_Clicked;
            Tablet_PrintButton.Clicked += PrintButtonClicked;

            if (Utility.IsPhoneOrPortrait())
            {
                DocNo_phone.IsVisible = false;
            }
            else
            {
                DocNo_tablet.IsVisible = false;
            }

            if (Device.RuntimePlatform == Device.Android)
                Tablet_PrintButton.IsVisible = false;
            else
                Tablet_PrintButton.IsVisible = false;

            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = async () =>
                {
                    await GoBackWarning();
                };
            }
            // Temp fix
            PrintButton.IsVisible = false;
            Tablet_PrintButton.IsVisible = false;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Utility.IsPhoneOrPortrait())
            {
                SaleItemList_phone.ItemsSource = new ObservableCollection<SaleItem>();
                SaleItemList_phone.ItemsSource = Utility.saleItemCollection;
                Sale.updateInfo();
                Total_Qty_phone.Text = Sale.totalQtyFMTAR;
                Sub_Total_phone.Text = Sale.subtotalFMT;
                Tax_phone.Text = Sale.taxFMT;
                Total_phone.Text = Sale.totalFMT;
                Balance_phone.Text = Sale.balanceFMT;
            }
            else
            {
                SaleItemList_tablet.ItemsSource = new ObservableCollection<SaleItem>();
                SaleItemList_tablet.ItemsSource = Utility.saleItemCollection;
                Sale.updateInfo();
                Total_Qty_tablet.Text = Sale.totalQtyFMTAR;
                Sub_Total_tablet.Text = Sale.subtotalFMT;
                Tax_tablet.Text = Sale.taxFMT;
                Total_tablet.Text = Sale.totalFMT;
                Balance_tablet.Text = Sale.balanceFMT;
            }
            PostButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_POST());
            ViewButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_VIEW());
            ShareButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_SHARE());
            PaymentButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_PAYMENT());
            VoidButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_VOID());
            PrintButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_PRINT());
            Tablet_PostButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_POST());
            Tablet_ViewButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_VIEW());
            Tablet_ShareButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_SHARE());
            Tablet_PaymentButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_PAYMENT());
            Tablet_VoidButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_VOID());
            Tablet_PrintButton.IsEnabled = ButtonController.CheckEnable_salesAR(ButtonController.GetBTN_PRINT());

            if (Sale.invoice != null)
            {
                ToolbarItems.Clear();
            }
            if (!CanEdit())
            {
                // Do not edit the order
                if (Utility.IsPhoneOrPortrait())
                {
                    SaleItemList_phone.ItemSelected -= SaleItemList_ItemSelected;
                    SaleItemList_phone.ItemSelected += DummyEvent;
                }
                else
                {
                    SaleItemList_tablet.ItemSelected -= SaleItemList_ItemSelected;
                    SaleItemList_tablet.ItemSelected += DummyEvent;
                }
            }
        }

        // A tablet shows the tablet layout in landscape and the phone layout in portrait.
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (Device.Idiom == TargetIdiom.Phone || (width == this.width && height == this.height))
                return;
            this.width = width;
            this.height = height;
            Phone_Layout.IsVisible = width <= height;
            Tablet_Layout.IsVisible = Tablet_ButtonGrid.IsVisible = width > height;
            OnAppearing();
        }

        public async void OnDelete(object sender, EventArgs e)
        {
            // Is Busy
            progress.On();

            await Task.Delay(0);

            // Check if the record is created from Transaction Page
            if (Sale.invoice != null)
            {
                await DisplayAlert(
                            StringResources.prompt_error,
                            StringResources.err_cannotEdit,
                            StringResources.prompt_ok);

                progress.Off();
                return;
            }

            var item = (SaleItem)((MenuItem)sender).CommandParameter;
            Utility.saleItemCollection.Remove(item);

            progress.Off();
            OnAppearing();
        }

        // Open scanner for scanning barcode
        private void CameraItemButtonClicked(object sender, EventArgs e)
        {
            scanner.IsAccelOn = true;
            scanner.Scan();
        }

        // Event listener for scanner package to get result
        private async void Scanner_ScanResult(object sender, ScannerEventArgs e)
        {
            // Is busy
            progress.On();

            ScannedData s = new ScannedData(e.Result);

            string scannedString = s.Data;

            try
            {

                if ((await SearchActivity.SearchSaleItem(Utility.selectedCustomer.customerId, "0", 0,  scannedString, "", false)).Count == 0)
                {
                    await DisplayAlert(StringResources.prompt_error,
                        StringResources.err_scanFailed_itemNo + scannedString,
                        StringResources.prompt_ok);

                    progress.Off();
                    return;
                }
                // Start the API and get the data from scannedString
                WS.ARItems = await WS.GetDefaultUOMAndItemDescList(new List<string> { scannedString }, Utility.selectedCustomer.customerId, WS.currentCompanyName);

                if (WS.ARItems != null)
                {
                    var tempItem = await WS.GetARSaleItem(scannedString);

                    // Check for existing item
                    int index = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo) && x.uom.Equals(tempItem.uom)).FirstOrDefault());
                    if (index >= 0)
                    {
                        Utility.saleItemCollection[index].quantity += 1;
                        await Utility.saleItemCollection[index].LoadPrice(Utility.currentType, Utility.selectedCustomer, false);

                    }
                    else
                    {
                        Utility.saleItemCollection.Add(tempItem);
                    }
                }
                else
                    await DisplayAlert(StringResources.prompt_error,
                        StringResources.err_scanFailed_itemInfo,
                        StringResources.prompt_ok);

            }
            catch(Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error,
                    Utility.ParseError(ex),
                    StringResources.prompt_ok);

            }
            
            progress.Off();
            OnAppearing();
        }

        private async void AddItemButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchItem_AR());
        }

        private async void PostButtonClicked(object sender, EventArgs e)
        {
            if (await DisplayAlert(
                    StringResources.prompt_message,
                    StringResources.msg_proceedPost,
                    StringResources.prompt_confirm,
                    StringResources.prompt_cancel))
            {
                try
                {
                    // Is busy
                    progress.On();
                    
                    Sale.invoice = await WS.msPostInvoice(Utility.selectedCustomer.customerId, Utility.saleItemCollection, WS.currentUser, WS.currentCompanyName);

                    if (Sale.invoice != null)
                    {
                        await DisplayAlert(
                               StringResources.prompt_message,
                               string.Format(StringResources.prompt_successPost_ord, Sale.invoice.invoiceNo),
                               StringResources.prompt_ok);

                        pdfFileName = Sale.invoice.invoiceNo + ".PDF";
                        pdfFullPath = pdfDirectory + "/" + WS.currentCompanyName + "/" + pdfFileName;
                    }
                    Sale.updateInfo();
                }
                catch (Exception ex)
                {
                    await DisplayAlert(
                           StringResources.prompt_error,
                           Utility.ParseError(ex),
                           StringResources.prompt_ok);
                    return;
                }
                finally
                {
                    progress.Off();
                }

                if (Sale.invoice == null)
                    return;

                Sale.invInfo.invoiceNo = Sale.invoice.invoiceNo;
                Sale.invInfo.total = Sale.invoice.netTotal;

                OnAppearing();
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            }
        }

        private async void ViewButtonClicked(object sender, EventArgs e)
        {
            progress.On();

            try
            {
                if (!check_download)
                {
                    pdfFileName = await WS.MSPrintOEReport(Sale.invoice.invoiceNo, 4, Utility.selectedCustomer.customerId, WS.currentCompanyName);
                    pdfFullPath = pdfDirectory + "/" + WS.currentCompanyName + "/" + pdfFileName;

                    downloader.DefineFileName = pdfFileName;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    await downloader.DownloadFile(pdfFullPath);
                }

                reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(pdfFileName);

                // display pdf file
                openfile = DependencyService.Get<IOpenFile>();
                openfile.OpenFilePath(Device.RuntimePlatform == "UWP" ? pdfFullPath : reportFilePathOnLocal);

                // remove create sales o button

                ToolbarItems.Clear();
            }
            catch (Exception ex)
            {
                await DisplayAlert(
                           StringResources.prompt_error,
                           Utility.ParseError(ex),
                           StringResources.prompt_ok);
            }

            progress.Off();
        }

        private async void ShareButtonClicked(object sender, EventArgs e)
        {
            progress.On();

            try
            {
                if (!check_download)
                {
                    pdfFileName = await WS.MSPrintOEReport(Sale.invoice.invoiceNo, 4, Utility.selectedCustomer.customerId, WS.currentCompanyName);
                    pdfFullPath = pdfDirectory + "/" + WS.currentCompanyName + "/" + pdfFileName;

                    downloader.DefineFileName = pdfFileName;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    await downloader.DownloadFile(pdfFullPath);
                }

                reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(pdfFileName);

                share = DependencyService.Get<IShare>();
                var emailAddr = "";
                var filelist = new List<string>();
                filelist.Add(reportFilePathOnLocal);
                await share.Show("Title", "", "", emailAddr, filelist);



                // remove create sales o button
                ToolbarItems.Clear();
            }
            catch (Exception ex)
            {
                await DisplayAlert(
                           StringResources.prompt_error,
                           Utility.ParseError(ex),
                           StringResources.prompt_ok);
            }

            progress.Off();

        }

        private async void PaymentButtonClicked(object sender, EventArgs e)
        {
            if (Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform.Equals("UWP"))
            {
                await PopupHelper.PushAsync(
                    this,
                    new PaymentPage(),
                    true);
            }
            else
            {
                await PopupHelper.PushAsync(
                    this,
                    new PaymentPage(),
                    false);
            }

        }

        private async void VoidButton_Clicked(object sender, EventArgs e)
        {
            progress.On();
            if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_voidInv, StringResources.prompt_ok, StringResources.prompt_no))
            {
                try
                {
                    var result = await WS.VoidARInvoice(
                        Utility.selectedCustomer.customerId,
                        Utility.saleItemCollection,
                        Sale.invoice.invoiceNo,
                        WS.currentCompanyName);

                    if (result != null)
                    {
                        await DisplayAlert(StringResources.prompt_message, StringResources.msg_voidSucc + result, StringResources.prompt_confirm);

                        Sale.invInfo.creditNoteFlag = true;
                        Sale.isVoided = true;
                    }
                    else
                    {
                        await DisplayAlert(StringResources.prompt_error, errMsg, StringResources.prompt_confirm);
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error,
                                       Utility.ParseError(ex),
                                       StringResources.prompt_ok);
                }

            }

            progress.Off();
            OnAppearing();
        }

        private void PrintButtonClicked(object sender, EventArgs e)
        {
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            progress.On();

            await Navigation.PushAsync(new CustomerDetail(false));

            progress.Off();
        }

        private bool CanEdit()
        {
            if (Sale.invoice == null)
                return true;
            return false;
        }

        private void DummyEvent(object sender, EventArgs ev)
        {
            SaleItemList_phone.SelectedItem = null;
        }

        private async void SaleItemList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            progress.On();

            if (e.SelectedItem == null)
            {
                progress.Off();
                return;
            }

            int x = 0;
            if (Utility.IsPhoneOrPortrait())
            {
                x = (SaleItemList_phone.ItemsSource as ObservableCollection<SaleItem>).IndexOf(e.SelectedItem as SaleItem);
            }
            else
            {
                x = (SaleItemList_tablet.ItemsSource as ObservableCollection<SaleItem>).IndexOf(e.SelectedItem as SaleItem);
            }

            await Navigation.PushAsync(new EditItem_AR(x));

            ((ListView)sender).SelectedItem = null;

            progress.Off();
        }

        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
                check_download = true;

            else
            {
                DisplayAlert("Error", "Error Sasve File", "Close");
                check_download = false;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform == Device.UWP)
                OnClosePageRequested();
            return true;
        }

        private async void OnClosePageRequested()
        {
            await GoBackWarning();
        }

        private async Task GoBackWarning()
        {
            bool goBack = false;

            // check if data has not been posted
            if (PostButton.IsEnabled && Utility.saleItemCollection.Count > 0)
            {
                goBack = await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_exitwithoutpost, StringResources.prompt_yes, StringResources.prompt_no);
            }
            else
                goBack = true;

            if (goBack)
            {
                await Navigation.PopAsync(true);
            }
        }
    }
}
