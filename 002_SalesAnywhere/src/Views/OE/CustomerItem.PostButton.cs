/*
 * Handles a tap on the post button for the current sale. It locks the button and item lists,
 * enforces a ship-via choice for some customizations, and runs the serial/lot and kitting checks.
 * An order being edited (isEdit) is then saved in one of two ways. Online, the web service saves
 * it and its returned totals are copied into Sale. Offline, it is written to pending and the page
 * closes. A new sale goes through the offline tax prompt and CheckSign before PostTask. The
 * finally block undoes the locking on every exit path.
 */
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Control;
using SalesAnywhere.Functional;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using ZXing.Mobile;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
		/// <summary>
		/// Being async void, the method returns to the UI at its first await. The only catch wraps
		/// the online edit call, so exceptions from any other step pass through the outer finally
		/// and leave the method.
		/// </summary>
		private async void PostButtonClicked(object sender, EventArgs e)
		{
            try
            {
                PostButton.Unfocus();
                // Detaching the handler keeps a second tap from starting another post while awaits
                // are pending. It is reattached in the finally block, which also runs on every
                // early return below.
                PostButton.Clicked -= PostButtonClicked;
                SaleItemList_tablet.IsEnabled = false;
                SaleItemList_phone.IsEnabled = false;
                progress.On();

                // The ship-via requirement applies only when the customizations string contains
                // one of these two codes.
                if (WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE"))
                {
                    // && binds tighter than ||, so this reads nextPostDocType != 3 || (quotation
                    // && !Sale.isEdit). For example, with nextPostDocType 3 on a non-quotation the
                    // check is skipped. With nextPostDocType 3 on a new quotation the check is
                    // required.
                    if (Utility.nextPostDocType != 3 || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && !Sale.isEdit)
                    {
                        if (shipViaPicker.SelectedItem == null)
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_ShipViaMandatory, StringResources.btn_ok);
                            return;
                        }
                    }
                }

                // IsSigned is cleared before any posting so that an earlier signature is not
                // reused.
                Utility.IsSigned = false;
                // Both checks are awaited one after the other, so kitting is checked even when
                // serial/lot fails. Posting continues only if both return true.
                var task1 = CheckSerialAndLot();
                await task1;
                var task2 = CheckKitting();
                await task2;
                if (!task1.Result || !task2.Result)
                {
                    return;
                }

                if (isEdit)
                {
                    // The picker item is cast to ShipVia to take its Code. When nothing is
                    // selected, shipVia is set to null.
                    Sale.shipVia = shipViaPicker.SelectedItem == null ? null : (shipViaPicker.SelectedItem as ShipVia).Code;
                    Sale.poNumber = poNoInput.Text;
                    // The values below are plain strings in a fixed order with no names attached.
                    // They are handed to AddRowToTable together with the column and type lists
                    // from PostConfig.
                    DataTable headerTable = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);
                    var transHeaderValue = new List<string>();
                    transHeaderValue.Add(Utility.selectedCustomer.customerId);
                    transHeaderValue.Add(Utility.selectedCustomer.getPriceList());
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentName);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentAddress1);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentAddress2);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentAddress3);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentAddress4);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentCity);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentState);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentPostal);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentCountry);
                    transHeaderValue.Add(Utility.selectedCustomer.comment);
                    // Dates are formatted as eight digits: year, month, then day.
                    transHeaderValue.Add(Sale.expectedShipDate.ToString("yyyyMMdd"));
                    transHeaderValue.Add(Sale.reference);
                    transHeaderValue.Add(Sale.poNumber);
                    transHeaderValue.Add(Sale.shipVia);
                    // Boolean flags are sent as "1" or "0".
                    transHeaderValue.Add(Sale.disAmtOver ? "1" : "0");
                    transHeaderValue.Add(Sale.docDiscIncludedMisc ? "1" : "0");
                    transHeaderValue.Add(Sale.docDiscPer.ToString());
                    // The discount amount is rounded to the customer's decimals, with midpoints
                    // rounded away from zero. For example, with 0 decimals 2.5 becomes 3, where
                    // default banker's rounding would give 2.
                    transHeaderValue.Add(Math.Round(Sale.docDiscAmt, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero).ToString());
                    transHeaderValue.Add(Sale.docShipDate.ToString("yyyyMMdd"));
                    // When the customer has no ship locations an empty string is sent. Otherwise
                    // the code of the entry at lastLocPos is sent.
                    transHeaderValue.Add(Utility.selectedCustomer.shipLocation.Count < 1 ? "" : Utility.selectedCustomer.shipLocation[Utility.selectedCustomer.lastLocPos].locCode);
                    // Fixed empty and "0" values fill the header slots this page does not set.
                    transHeaderValue.Add(string.Empty);
                    transHeaderValue.Add("0");
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentContact);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentPhone);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentFax);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentEmail);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentContactPhone);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentContactFax);
                    transHeaderValue.Add(Utility.selectedCustomer.shipmentContactEmail);
                    transHeaderValue.Add("0");
                    transHeaderValue.Add(string.Empty);
                    transHeaderValue.Add(string.Empty);
                    transHeaderValue.Add(string.Empty);
                    transHeaderValue.Add(string.Empty);
                    transHeaderValue.Add(string.Empty);
                    transHeaderValue.Add(string.Empty);
                    transHeaderValue.Add(string.Empty);
                    transHeaderValue.Add(string.Empty);
                    transHeaderValue.Add(string.Empty);
                    transHeaderValue.Add(string.Empty);
                    headerTable = DataTableHelper.AddRowToTable(headerTable, PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes, transHeaderValue);
                    // Online, the user is asked to confirm. Answering no sends nothing and falls
                    // through to the finally block.
                    if (!GetofflineOrOnlineData.getoffline())
                    {
                        bool result = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_SaveOrderChange, StringResources.prompt_yes, StringResources.prompt_no);
                        if (result)
                        {
                            try
                            {
                                // The web service receives the order number, the header table, the
                                // current and removed item lines, and the session company, user
                                // and database id.
                                var resultDict =
                                    await WS.EditOrderForNewLineHavePosition(Sale.invInfo.orderNo, headerTable, Utility.saleItemCollection, Utility.removedItemCollection, WS.currentCompanyName, WS.currentUser, WS.currentDBID);
                                // A null result is treated as failure. errMsg is shown only when
                                // it is non-empty, and otherwise nothing is displayed.
                                if (resultDict != null)
                                {
                                    try
                                    {
                                        // The flag stays true while the totals and UI are
                                        // refreshed. The inner finally resets it even if a step
                                        // throws.
                                        isAfterPostedProcessing = true;
                                        if (!string.IsNullOrEmpty(Sale.invoice.WarnMessage))
                                        {
                                            await DisplayAlert(StringResources.prompt_message, Sale.invoice.WarnMessage, StringResources.prompt_ok);
                                        }

                                        Sale.hasEdit = false;
                                        // The server's totals replace the local ones. They are
                                        // read from the returned dictionary by fixed keys.
                                        Sale.invoice.subTotal = resultDict["INVNETNOTX"];
                                        Sale.invoice.tax = resultDict["Taxtotal"];
                                        Sale.invoice.netTotal = resultDict["INVNETWTX"];
                                        Sale.invInfo.netTotalAll = resultDict["NETNOTXTotal"];
                                        Sale.invInfo.taxTotalAll = resultDict["ETAXTOTTotal"];
                                        Sale.invInfo.totalAll = resultDict["NETWTXTotal"];
                                        Sale.invoice.docDiscPer = resultDict["INVDISCPER"];
                                        Sale.invoice.docDiscAmt = resultDict["INVDISCAMT"];
                                        Sale.invoice.subTotalBeforeDisc = resultDict["INVSUBTOT"];
                                        SetAutoCalcTaxTapped();
                                        // Each line's current location, committed quantity and
                                        // conversion factor become its new original values,
                                        // matching what was just saved.
                                        foreach (var itemLine in Utility.saleItemCollection)
                                        {
                                            itemLine.originallocation = itemLine.location;
                                            itemLine.originalquantityCommit = itemLine.quantityCommit;
                                            itemLine.originalconvertFactor = itemLine.convertFactor;
                                        }
                                        Sale.updateInfo();
                                        // The auto-assign lot/serial button is shown only when
                                        // IsAutoAssignLotSerialVisible allows it. It is enabled
                                        // only while assignment is not yet full.
                                        AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
                                        if (AutoAssignLotSerialButton.IsVisible)
                                        {
                                            AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                                        }
                                        refreshsummary();
                                        await DisplayAlert(StringResources.prompt_message, StringResources.msg_editOrderSucc, StringResources.prompt_ok);
                                        // A successful edit ends by generating a new 16-character
                                        // random UUID.
                                        Utility.UUID = RandomStringGenerator.GetRandString(16);
                                        return;
                                    }
                                    finally
                                    {
                                        isAfterPostedProcessing = false;
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(errMsg))
                                    {
                                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(errMsg), StringResources.prompt_ok);
                                    }
                                }

                            }
                            catch (Exception er)
                            {
                                // Any exception from the service call or the result handling is
                                // shown through ParseError, and the method stops.
                                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(er), StringResources.prompt_ok);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Offline, a zero tax with noTaxNeeded unset opens the tax alert popup
                        // when the prompt property is enabled. The method then stops, so nothing
                        // is posted until the user taps post again.
                        if ((Sale.tax == 0) && !Sale.noTaxNeeded){
                            if (PropertyHelper.GetPromptTaxAlertProperties()){
                                await PopupNavigation.Instance.PushAsync(new OfflineTaxAlertPopup(Tax_phone.Text));
                                return;
                            }
                        }

                        // The edited order is written to local pending storage. Success is
                        // reported only by the exact string "successful". Any other returned text
                        // is shown as the error.
                        var info = Localfunction.PostEditOrdertoPending(Sale.invInfo.orderNo, headerTable, Utility.saleItemCollection, Utility.removedItemCollection, WS.currentCompanyName);
                        if (info == "successful")
                        {
                            // Offline stock is adjusted for every document type except quotations.
                            if (Sale.currentDocType != Utility.SALE_STAGE_QUOTATION)
                            {
                                Localfunction.UpdateOfflineStock(Utility.saleItemCollection);
                            }

                            Sale.TaxEdited = false;
                            Sale.noTaxNeeded = false;
                            await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_EditOrderPostedtoPending, Sale.invInfo.orderNo), StringResources.prompt_ok);
                            // The page beneath this one is removed before popping, so navigation
                            // returns two levels. This needs at least two pages on the stack.
                            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                            await Navigation.PopAsync();

                        }
                        else
                        {
                            await DisplayAlert(StringResources.prompt_error, info, StringResources.prompt_ok);
                        }
                    }

                }
                else
                {
                    // For a new sale, only the offline path applies the same zero-tax prompt
                    // before signing and posting.
                    if (GetofflineOrOnlineData.getoffline())
                    {
                        if ((Sale.tax == 0) && !Sale.noTaxNeeded ){
                            if (PropertyHelper.GetPromptTaxAlertProperties()){
                                await PopupNavigation.Instance.PushAsync(new OfflineTaxAlertPopup(Tax_phone.Text));
                                return;
                            }
                        }
                    }
                    // When CheckSign returns true the post stops here and PostTask is not run.
                    if (await CheckSign())
                    {
                        return;
                    }
                    await PostTask();
                }
            }
            finally
            {
                // This restores everything the method disabled at the start: it hides the progress
                // indicator, reattaches the handler and re-enables both item lists.
                progress.Off();
                PostButton.Clicked += PostButtonClicked;
                SaleItemList_tablet.IsEnabled = true;
                SaleItemList_phone.IsEnabled = true;
            }
		}
    }
}
