/*
 * Checks whether the current sale has enough stock, and produces, opens, shares or prints the
 * sale's report for this customer page. SaleItemCollectionQtyAndCommitQtyCheck walks the shared
 * Utility.saleItemCollection and converts each item's committed and ordered quantities to base
 * units before the location checks. Kitting items are expanded into their components, and kit
 * definitions and component item data are cached in tempKittingItems and WS.OEItems. View and
 * Share ask WS.MSPrintOEReport for a PDF, download it, and open or share the local copy. The
 * check_download flag, set by OnFileDownloaded, lets later clicks skip the download.
 * BluetoothPrinterSetupCallBack saves the printer settings and sends the receipt bytes to a
 * Bluetooth printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Interface;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Object;

namespace SalesAnywhere.Views.OE
{
	public partial class CustomerItem : CustContentPage
	{
		/// <summary>
		/// Busy indicator that is turned on and off around each long operation on this page.
		/// </summary>
		ProgressHelper progress;

		/// <summary>
		/// pdfFileName comes from the report request, and pdfFullPath is the remote path given to
		/// the downloader. Both are reused on later clicks once check_download is true.
		/// </summary>
		string pdfFileName, pdfFullPath;
		/// <summary>
		/// Becomes true only after a download reports the file as saved; View and Share then skip
		/// requesting and downloading the report again.
		/// </summary>
		bool check_download;

		string reportFilePathOnLocal;

		IOpenFile openfile;
		IShare share;

		/// <summary>
		/// Item1 is false when any stock item (itemType "1") disallows negative stock. Item2
		/// collects shortage messages, one per line, and an empty string means no shortage was
		/// found. Items of any other itemType are ignored entirely.
		/// </summary>
		async System.Threading.Tasks.Task<Tuple<bool,string>> SaleItemCollectionQtyAndCommitQtyCheck()
        {
			var CheckQtyMsg = string.Empty;
			// Starts true and is cleared by any checked item that disallows negative stock,
			// whether or not that item is short.
			bool AllowNegative=true;

			foreach (SaleItem item in Utility.saleItemCollection)
			{
				if (item.itemType == "1")
				{
					if (!item.AllowNegative)
					{
						AllowNegative = false;
					}

					if (!item.IsKittingItem)
					{
						// Committed quantity in base units, for example 2 units of a unit with
						// convertRate 12 gives 24. First() throws if no conversion row matches
						// both the unit and the item number.
						var commitQty = (decimal)(item.quantityCommit *
						  	item.oeuomListConv.Where(cik =>
							cik.unit == item.uom && cik.itemNo == item.itemNo).First().convertRate);

						Tuple<bool, decimal> commitQtyResult =
							await SaleCollectionHasEnoughCommitQtyInLocation(item.itemNo, item.location.Trim(), commitQty);
						if (!commitQtyResult.Item1)
						{
							// The available quantity is reported in the unit whose convertRate is
							// 1, which is the base unit.
							CheckQtyMsg += string.Format(StringResources.msg_notEnoughStockInLocation,
								item.itemNo, item.location.Trim(), commitQtyResult.Item2.ToString(),
								item.oeuomListConv.Where(cik =>
							cik.convertRate == 1).First().unit)
								+ Environment.NewLine;
						}
					}
					else
					{
						if (!string.IsNullOrEmpty(item.KittingNo)){				
							// A kit definition is fetched once per item number and cached for the
							// quantity pass below. A result with null Kits is not cached, so the
							// next lookup fetches it again.
							if (tempKittingItems.Where(cil =>
							cil.ItemNo == item.itemNo).Count() == 0)
							{
								//get followings to collection because needed for checking quantity commit
								KittingItem resultKittingItem = await WS.GetKittingItem(item.itemNo, WS.currentDBID, WS.currentCompanyName);
								if (resultKittingItem.Kits != null)
								{
									tempKittingItems.Add(resultKittingItem);
								}
							}

							KittingItem cachedKit = tempKittingItems.Where(cim =>
							cim.ItemNo == item.itemNo).FirstOrDefault();
							// With no kit definition, a shortage message is added and the
							// component list stays empty, so no component checks run.
							if (cachedKit == null)
							{
								CheckQtyMsg += string.Format(StringResources.msg_componentNotEnoughStockInLocation, item.itemNo, item.location.Trim()) + Environment.NewLine;
							}
							// First() throws if the kit definition has no entry for this item's
							// KittingNo.
							List<KitComponent> components = cachedKit == null ? new List<KitComponent>() : cachedKit.Kits.Where(cin =>
							cin.KittingNo == item.KittingNo).First().Component.ToList();

							// Component unit conversions are read from WS.OEItems, so any
							// component not yet loaded there is fetched in one batch call.
							var componentsNoFound = new List<string>();
							foreach (var component in components)
							{
								if (WS.OEItems.Where(ciu => ciu.itemNo == component.ItemNo).Count() == 0){
									componentsNoFound.Add(component.ItemNo);
								}
							}
							if (componentsNoFound.Count>0)
                            {
								var items = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, componentsNoFound); ;
                                foreach (var i in items)
                                {
									WS.OEItems.Add(i);
								}
                            }

							var componentNotEnoughStock = new List<Tuple<String, Decimal>>();
							foreach (KitComponent component in components)
							{
								// Component requirement is kits committed × the kit unit's rate ×
								// component quantity per kit × the component unit's rate. For
								// example, 2 kits at rate 1 with 3 components at rate 6 gives 36
								// base units.
								var commitQty = Convert.ToDecimal(item.quantityCommit) *
							  Convert.ToDecimal(item.oeuomListConv.Where(cii => cii.unit == item.uom).First().convertRate) *
							  Convert.ToDecimal(component.Qty) *
							  Convert.ToDecimal(WS.OEItems.Where(civ => civ.itemNo == component.ItemNo).First().uomListConv.Where(ciw => ciw.unit == component.UoM).First().convertRate);
								Tuple<bool, decimal> commitQtyResult =
							await SaleCollectionHasEnoughCommitQtyInLocation(component.ItemNo, item.location.Trim(), commitQty);

								if (!commitQtyResult.Item1)
								{
									componentNotEnoughStock.Add(new Tuple<String, Decimal>(component.ItemNo, commitQtyResult.Item2));
								}
							}

							if (componentNotEnoughStock.Count > 0)
                            {
                                // Writes one header line per kit, then one line per short
                                // component showing its available base quantity.
                                var temp =string.Format(StringResources.msg_componentNotEnoughStockInLocation, item.itemNo, item.location.Trim());
                                foreach (var componentFail in componentNotEnoughStock)
                                {
									temp=temp+Environment.NewLine+ string.Format(StringResources.msg_componentInStock,
										componentFail.Item2.ToString()+ WS.OEItems.Where(cix => cix.itemNo == componentFail.Item1).First().uomListConv.Where(cia => cia.convertRate == 1).First().unit,
										componentFail.Item1);
								}
								CheckQtyMsg += temp+ Environment.NewLine;
							}

						}
					}

					// The second pass repeats the same checks with the ordered quantity and
					// SaleCollectionHasEnoughQtyInLocation.
					if (!item.IsKittingItem)
					{
						var qty = (decimal)(item.quantity *
						item.oeuomListConv.Where(cip =>
						cip.unit == item.uom && cip.itemNo == item.itemNo).First().convertRate);

						Tuple<bool, decimal> qtyResult =
							await SaleCollectionHasEnoughQtyInLocation(item.itemNo, item.location.Trim(), qty);
						if (!qtyResult.Item1)
						{
							CheckQtyMsg += string.Format(StringResources.msg_notEnoughStockInLocation,
								item.itemNo, item.location.Trim(), qtyResult.Item2.ToString(),
								item.oeuomListConv.Where(cik =>
							cik.convertRate == 1).First().unit)
								+ Environment.NewLine;
						}
					}
					else
					{
						//kitting QTY check
						if (!string.IsNullOrEmpty(item.KittingNo))
						{
							// Usually finds the kit already cached by the commit pass.
							if (tempKittingItems.Where(ciq =>
							ciq.ItemNo == item.itemNo).Count() == 0)
							{
								//get followings to collection because needed for checking quantity commit
								KittingItem resultKittingItem = await WS.GetKittingItem(item.itemNo, WS.currentDBID, WS.currentCompanyName);
								if (resultKittingItem.Kits != null)
								{
									tempKittingItems.Add(resultKittingItem);
								}
							}

							KittingItem cachedKit = tempKittingItems.Where(cir =>
							cir.ItemNo == item.itemNo).FirstOrDefault();
							// Unlike the commit pass, a missing kit definition adds no message
							// here and the kit is simply skipped.
							List<KitComponent> components = cachedKit == null ? new List<KitComponent>() : cachedKit.Kits.Where(cis =>
							cis.KittingNo == item.KittingNo).First().Component.ToList();

							var componentsNoFound = new List<string>();
							foreach (var component in components)
							{
								if (WS.OEItems.Where(ciy => ciy.itemNo == component.ItemNo).Count() == 0)
								{
									componentsNoFound.Add(component.ItemNo);
								}
							}
							if (componentsNoFound.Count > 0)
							{
								var items = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, componentsNoFound); ;
								foreach (var i in items)
								{
									WS.OEItems.Add(i);
								}
							}


							var componentNotEnoughStock = new List<Tuple<String, Decimal>>();
							foreach (KitComponent component in components)
							{
								// Same formula as the commit pass, using item.quantity: kits
								// ordered × kit unit rate × component quantity × component unit
								// rate.
								var qty = Convert.ToDecimal(item.quantity) *
							Convert.ToDecimal(item.oeuomListConv.Where(cij => cij.unit == item.uom).First().convertRate) *
							Convert.ToDecimal(component.Qty) *
							Convert.ToDecimal(WS.OEItems.Where(ciz => ciz.itemNo == component.ItemNo).First().uomListConv.Where(cja => cja.unit == component.UoM).First().convertRate);
								Tuple<bool, decimal> qtyResult =
							await SaleCollectionHasEnoughQtyInLocation(component.ItemNo, item.location.Trim(), qty);

								if (!qtyResult.Item1)
								{
									componentNotEnoughStock.Add(new Tuple<String, Decimal>(component.ItemNo, qtyResult.Item2));

								}
							}

							if (componentNotEnoughStock.Count > 0)
							{
								var temp = string.Format(StringResources.msg_componentNotEnoughStockInLocation, item.itemNo, item.location.Trim());
								foreach (var componentFail in componentNotEnoughStock)
								{
									temp = temp + Environment.NewLine + string.Format(StringResources.msg_componentInStock,
										componentFail.Item2.ToString() + WS.OEItems.Where(cjb => cjb.itemNo == componentFail.Item1).First().uomListConv.Where(cea => cea.convertRate == 1).First().unit,
										componentFail.Item1);
								}
								CheckQtyMsg += temp + Environment.NewLine;
							}

						}
					}
					
				}
			}
			

			// Both passes add to the same message, so one item can produce two lines.
			return Tuple.Create(AllowNegative,CheckQtyMsg);
		}

		/// <summary>
		/// The button is disabled for the whole operation, and the finally block re-enables it even
		/// after the early returns below.
		/// </summary>
		async void ViewButtonClicked(object sender, EventArgs e)
		{
			try
			{
				((Button)sender).IsEnabled = false;
				progress.On();
				if (!check_download)
				{
					string displayNo = "";
					int stage = -1;
					// A currentDocType of -1 uses the invoice number with Utility.nextPostDocType
					// as the stage. Otherwise the number is chosen by the current stage, and an
					// unmatched stage leaves displayNo empty.
					if (Sale.currentDocType == -1)
					{
						displayNo = Sale.invoice.invoiceNo;
						stage = Utility.nextPostDocType;
					}
					else
					{
						stage = Sale.currentDocType;
						if (Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
						{
							displayNo = Sale.invoice.orderNo;
						}
						else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
						{
							displayNo = Sale.invoice.shipNo;
						}
						else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
						{
							displayNo = Sale.invoice.invoiceNo;
						}
					}

					try
					{
						pdfFileName = await WS.MSPrintOEReport(displayNo,
						stage,
						Utility.selectedCustomer.customerId,
						WS.currentCompanyName);

						// Remote location is pdfDirectory/company/file.
						pdfFullPath = pdfDirectory + "/" + WS.currentCompanyName + "/" + pdfFileName;

						downloader.DefineFileName = pdfFileName;
						// Removing the handler before adding it keeps repeated clicks from
						// attaching it more than once.
						downloader.OnFileDownloaded -= OnFileDownloaded;
						downloader.OnFileDownloaded += OnFileDownloaded;
						await downloader.DownloadFile(pdfFullPath);
					}
					catch (Exception ex)
					{
						// This return leaves the method, but the outer finally still clears the
						// busy indicator and re-enables the button.
						await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
						return;
					}
				}

				// Resolves the local path of the downloaded file through the platform file store.
				reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(pdfFileName);

				openfile = DependencyService.Get<IOpenFile>();
				// UWP opens the remote path, while other platforms open the local copy.
				openfile.OpenFilePath(Device.RuntimePlatform == Device.UWP ? pdfFullPath : reportFilePathOnLocal);

				ToolbarItems.Clear();
			}
			catch (Exception ex)
			{
				await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
				return;
			}
			finally
			{
				progress.Off();
				((Button)sender).IsEnabled = true;
			}

		}

		/// <summary>
		/// Gets the report in the same way as ViewButtonClicked, then hands the local file to the
		/// platform share service.
		/// </summary>
		async void ShareButtonClicked(object sender, EventArgs e)
		{
			try
			{
				((Button)sender).IsEnabled = false;
				progress.On();
				if (!check_download)
				{
					string displayNo = "";
					int stage = -1;
					if (Sale.currentDocType == -1)
					{
						displayNo = Sale.invoice.invoiceNo;
						stage = Utility.nextPostDocType;
					}
					else
					{
						stage = Sale.currentDocType;
						if (Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
						{
							displayNo = Sale.invoice.orderNo;
						}
						else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
						{
							displayNo = Sale.invoice.shipNo;
						}
						else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
						{
							displayNo = Sale.invoice.invoiceNo;
						}
					}

					try
					{
						pdfFileName = await WS.MSPrintOEReport(displayNo,
						stage,
						Utility.selectedCustomer.customerId,
						WS.currentCompanyName);

						pdfFullPath = pdfDirectory + "/" + WS.currentCompanyName + "/" + pdfFileName;

						downloader.DefineFileName = pdfFileName;
						downloader.OnFileDownloaded -= OnFileDownloaded;
						downloader.OnFileDownloaded += OnFileDownloaded;
						await downloader.DownloadFile(pdfFullPath);
					}
					catch (Exception ex)
					{
						await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
						return;
					}
				}

				reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(pdfFileName);
				share = DependencyService.Get<IShare>();
				string recipient = string.Empty;
				// The customer's shipment email is pre-filled only for shipment and invoice
				// stages; for other stages the recipient is empty.
				if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT
					|| Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
				{
					recipient = Utility.selectedCustomer.shipmentEmail;
				}
				List<string> pdfPath = new List<string>();
				pdfPath.Add(reportFilePathOnLocal);
				await share.Show("Title", "", "", recipient, pdfPath);
				ToolbarItems.Clear();
			}
			catch (Exception ex)
			{
				await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
			}
			finally
			{
				((Button)sender).IsEnabled = true;
				progress.Off();
			}
		}

		/// <summary>
		/// The busy indicator covers only pushing the print popup.
		/// </summary>
		async void PrintButtonClicked(object sender, EventArgs e)
		{
			progress.On();
			await PopupHelper.PushAsync(this, new PosPrintSendPopup(), true);
			progress.Off();
		}

		/// <summary>
		/// Declared async void, so callers cannot await it, and errors are reported through an
		/// alert. Unlike View and Share, it passes currentDocType unchanged as the stage, including
		/// -1.
		/// </summary>
		async void PrintReceipt()
		{
			try
			{
				progress.On();
				string displayNo = "";
				if (Sale.currentDocType == -1)
				{
					displayNo = Sale.invoice.invoiceNo;
				}
				else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
				{
					displayNo = Sale.invoice.orderNo;
				}
				else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
				{
					displayNo = Sale.invoice.shipNo;
				}
				else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
				{
					displayNo = Sale.invoice.invoiceNo;
				}

				// The returned bytes are sent to the printer as they are.
				byte[] zebraprintLabel = await WS.MSPrintCrystalReceipt(displayNo,
					Sale.currentDocType,
					WS.currentCompanyName);

				await DependencyService.Get<IBlueToothService>().Print(PropertyHelper.GetBluetoothPrinterProperties(), zebraprintLabel);

			}
			catch (Exception ex)
			{
				await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
			}
			finally
			{
				progress.Off();
			}
		}

		/// <summary>
		/// Saves the printer setting before printing so that PrintReceipt reads the new properties.
		/// PrintReceipt is not awaited, so this returns before printing finishes.
		/// </summary>
		public void BluetoothPrinterSetupCallBack(String printerString)
		{
			PropertyHelper.UpdateBluetoothPrinterProperties(printerString);
			PrintReceipt();
		}

		/// <summary>
		/// A failed save resets check_download, so the next View or Share requests and downloads
		/// the report again. The alert is not awaited.
		/// </summary>
		void OnFileDownloaded(object sender, DownloadEventArgs e)
		{
			if (e.FileSaved)
			{
				check_download = true;
			}
			else
			{
				DisplayAlert("Error", "Error Save File", "Close");
				check_download = false;
			}
		}

	}
}
