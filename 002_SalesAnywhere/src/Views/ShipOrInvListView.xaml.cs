/*
 * Shows posted shipment or invoice documents in a popup. When one is tapped, it loads that
 * document and either opens a new CustomerItem page or fills in the PosPage that was on top of the
 * navigation stack. The host sets docs, trantpNum, orderNum and toGo before OnAppearing binds the
 * list. The selection handler fetches invoice info from WS, checks line location rights, prepares
 * the document through Utility and records the pending payment locally. It then branches on toGo.
 */
using System;
using SalesAnywhere.Model.Functional;
using Plugin.DeviceSensors;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using System.Xml.Serialization;
using SalesAnywhere.Views.OE;
using SalesAnywhere.Model.Class;
using System.Collections.Generic;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShipOrInvListView : StackLayout
    {
        public string orderNum;
        public int trantpNum;//1-from 發貨單 2-from 存貨單 3-from invList
        public bool toPaymentOnly;
        public List<PostedInvoice> docs;
        /// <summary>
        /// These are the values for toGo. Any other value still loads the document but navigates
        /// nowhere before the popup closes.
        /// </summary>
        public const int toCustomerItem = 1;
        public const int fromLoadPOS = 2;
        public int toGo; //from loadPage etc. pageNumber

        private int index;
        private Page currPage;

        public ShipOrInvListView()
        {
            InitializeComponent();

            // Captures whichever page is on top of the main navigation stack when the view is
            // built. The fromLoadPOS branch updates it only if it is a PosPage.
            int n = App.Current.MainPage.Navigation.NavigationStack.Count - 1;
            var prePage = App.Current.MainPage.Navigation.NavigationStack[n];
            currPage = prePage;
        }

        public async void OnAppearing()
        {
            // docs must be assigned before this runs. The headline only checks whether trantpNum
            // is 1, so every other value gets the invoice label.
            view.ItemsSource = docs;
            if(trantpNum == 1)
            {
                Headline.Text = StringResources.lbl_Select_ShipmentNo;
            }
            else
            {
                Headline.Text = StringResources.lbl_Select_InvoiceNo;
            }
        }

        async void ShipOrInvIsChosen(object sender, SelectedItemChangedEventArgs ev)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Detaching the handler while the load runs keeps repeated taps from starting a
                // second load. It also keeps the SelectedItem reset below from re-entering with a
                // null item.
                view.ItemSelected -= ShipOrInvIsChosen;
                try
                {
                    var isPaymentOnly = false;
                    if (trantpNum == 1){ //出貨單
                        isPaymentOnly = WS.OEINVAL;
                        //若直接呼叫收銀台且公司別可出發票，預設存貨單發票開關為開啟
                        if(WS.OEINVAL){
                            Sale.nextAction = StringResources.sale_picker_i;
                        }
                    }else if(trantpNum == 2){ //存貨單
                        isPaymentOnly = false;
                    }
                    // Example: trantpNum 1 with OEINVAL true gives isPaymentOnly true, so
                    // toPaymentOnly is false. trantpNum 2 or 3 leaves isPaymentOnly false, so
                    // toPaymentOnly is true.
                    toPaymentOnly = !isPaymentOnly;
                    string orderNo = ((PostedInvoice)ev.SelectedItem).orderNo;
                    InvoiceInfo returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(orderNum, trantpNum, orderNo, false, WS.currentCompanyName, WS.currentDBID);
                    if(!Utility.CheckDtlLocationsRight(returnedInfo.saleItems))
                    {
                        // When location rights fail, values 3 and 0 ask the user to confirm, and
                        // cancelling aborts. Any other trantpNum shows an error and always aborts.
                        if(trantpNum == 0 || trantpNum == 3)
                        {
                            if(trantpNum == 3 && !await ((PopupPage)this.Parent).DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightNotLoadLine, StringResources.prompt_ok, StringResources.prompt_cancel))
                            {
                                return;
                            }
                            if (trantpNum == 0 && !await ((PopupPage)this.Parent).DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightLineQtyToZero, StringResources.prompt_ok, StringResources.prompt_cancel))
                            {
                                return;
                            }
                        }
                        else
                        {
                            await ((PopupPage)this.Parent).DisplayAlert(StringResources.prompt_error, StringResources.err_ItemLineLocationRight, StringResources.prompt_ok);
                            return;
                        }
                    }
                    // A false result stops silently. Like the returns above, this skips the final
                    // PopAsync, so the popup stays open while finally still reattaches the
                    // handler.
                    if(! await Utility.PrepareDocumentInfo(returnedInfo, false))return;
                    //檢查本機是否有未上傳付款資料,若有則蓋掉舊有
                    Localfunction.AddPendingPayment();
                    switch (toGo)
                    {
                        case toCustomerItem:
                            // Both calls pass toPaymentOnly as the second argument; the other
                            // flags are false.
                            if(!toPaymentOnly)await Navigation.PushAsync(new CustomerItem(false,false,false,false));
                            else await Navigation.PushAsync(new CustomerItem(false, toPaymentOnly,false,false));

                            break;
                        case fromLoadPOS:
                            // The popup is removed before the underlying PosPage is refreshed.
                            if(PopupNavigation.Instance.PopupStack.Count > 0)await PopupNavigation.Instance.PopAsync();
                            // Marks the page as loading an inquiry document and unposted,
                            // refreshes it and awaits SetOrder, then clears loadingInqDoc.
                            if(currPage is PosPage)
                            {
                                ((PosPage)currPage).isPaymentOnly = toPaymentOnly;
                                ((PosPage)currPage).loadingInqDoc = true;
                                ((PosPage)currPage).isPosted = false;
                                Sale.isPosted = false;
                                ((PosPage)currPage).refreshview();
                                await ((PosPage)currPage).SetOrder(false,false,false);
                                ((PosPage)currPage).loadingInqDoc = false;
                            }
                            break;
                    }
                    ((ListView)sender).SelectedItem = null;
                }
                catch(Exception ex)
                {
                    // Errors are reported on the parent popup, and the popup then closes at the
                    // end.
                    await ((PopupPage)this.Parent).DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }
                finally
                {
                    view.ItemSelected += ShipOrInvIsChosen;
                }
                // This is reached after success or a caught error, but not after an early return.
                await PopupNavigation.Instance.PopAsync();
            });
        }

        async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
