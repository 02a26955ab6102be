/*
 * Searches sales documents of one transaction type through SearchActivity.SearchOEDocument and
 * shows them in a list with incremental paging. The picker sets the type code, and the form
 * entries and checkboxes become a positional string array that refreshDocumentListView sends
 * before appending the results. The methods share searchResult, the lastItemNo offset and the
 * needRenew and loadList flags. The first loadDoc call or a search button tap starts a fresh list,
 * while scrolling to the last row asks for the next page from the current offset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PosDocumentInquiry_OEView : StackLayout
	{
		/// <summary>
		/// Rows gathered across all pages so far; it is replaced on each renewal and bound as the
		/// visible list's ItemsSource.
		/// </summary>
		ObservableCollection<PostedInvoice> searchResult;

		/// <summary>
		/// Positional search parameters; the scroll handlers pass this field, but
		/// refreshDocumentListView rebuilds its own array from the form before searching.
		/// </summary>
		string[] userInputs = new string[] { "", "", "", "", "", "", "", "", "", "" };
		bool toPaymentOnly = false;
		bool viewOnly = false;
		public const int toCustomerItem = 1;
		public const int fromLoadPOS = 2;
		public int toGo;
		int contentPageIndex;
		DateTime dateFrom = DateTime.Today;
		DateTime dateTo = DateTime.Today;
		/// <summary>
		/// Transaction type code set from the picker: 3 quotation, 0 order, 1 shipped, 2 invoiced;
		/// it stays -1 until initPicker matches an entry.
		/// </summary>
		int trantp = -1;
		/// <summary>
		/// Page on top of the navigation stack at construction, used only to show error alerts.
		/// </summary>
		Page currContentPage;
		public string ShipOrInvNum = string.Empty;

		public bool loadedDoc = false;

		/// <summary>
		/// When true, the next refresh drops the held rows and restarts paging at offset 0.
		/// </summary>
		bool needRenew;

		/// <summary>
		/// Paging offset sent as element 7, equal to the number of rows held after each refresh.
		/// </summary>
		int lastItemNo = 0;
		/// <summary>
		/// Cleared when a page comes back empty or fails, so later scroll-triggered refreshes
		/// return early until a renewal sets it again.
		/// </summary>
		bool loadList = true;

		bool ShowNewListView;

		public PosDocumentInquiry_OEView()
		{
			InitializeComponent();
			initPicker();
			// Count - 1 indexes the top page; for a stack of three pages this is index 2.
			contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
			currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];

			if (!WS.customizations.Contains("CYROTOR"))
			{
				//for cyrotor , don't adjust this because it will filter the date wrongly
				DateFrom.Date = DateTime.Today.AddDays(-7);
			}
				

			needRenew = true;

			// Infinite scroll: when the last held row appears, the next page is fetched; both list
			// views use the same rule.
			Document_List.ItemAppearing += async (sender, e) =>
			{
				if (searchResult.Count > 0 && e.Item == searchResult[searchResult.Count - 1])
				{
					await refreshDocumentListView(userInputs);
				}
			};

			Document_List_NewForShipInv.ItemAppearing += async (sender, e) =>
			  {
				  if (searchResult.Count > 0 && e.Item == searchResult[searchResult.Count - 1])
				  {
					  await refreshDocumentListView(userInputs);
				  }
			  };
		}

		public async Task loadDoc()
		{
			// Only the first call searches; loadedDoc then stays true and later calls do nothing.
			if (!loadedDoc)
			{
				// Newer web service versions and offline mode take a tenth element for the
				// shipment or invoice number; older versions take nine.
				if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0 || GetofflineOrOnlineData.getoffline())
					userInputs = new string[]{"", "", "", "",
									DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), "0", ""};
				else
					userInputs = new string[]{"", "", "", "",
									DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), "0"};

				await refreshDocumentListView(userInputs);
				loadedDoc = true;
			}
		}

		/// <summary>
		/// Shows the right list, optionally resets paging, rebuilds the parameters from the form,
		/// fetches one page and appends new rows; the array argument is reassigned before the
		/// search.
		/// </summary>
		private async Task refreshDocumentListView(string[] userInputs)
		{
			// Shipments and invoices get the list with the shipment or invoice number column, but
			// only when the service supports the ten-element query.
			ShowNewListView = (trantp == 1 || trantp == 2) && (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0 || GetofflineOrOnlineData.getoffline());
			if (ShowNewListView)
			{
				Document_List_NewForShipInv.IsVisible = true;
				Document_List.IsVisible = false;
				if (trantp == 1)
					DocHeader.Text = StringResources.lbl_ShipmentNo;
				else
					DocHeader.Text = StringResources.lbl_InvoiceNo;
			}
			else
			{
				Document_List_NewForShipInv.IsVisible = false;
				Document_List.IsVisible = true;
			}

			if (needRenew)
			{
				loadList = true;
				searchResult = new ObservableCollection<PostedInvoice>();
				if (!ShowNewListView)
					Document_List.ItemsSource = new ObservableCollection<PostedInvoice>();
				else
					Document_List_NewForShipInv.ItemsSource = new ObservableCollection<PostedInvoice>();
				lastItemNo = 0;
			}

			// Stops here after an empty or failed page, so scrolling doesn't repeat a query that
			// found nothing.
			if (!loadList) return;

			ObservableCollection<PostedInvoice> tempCollection = null;
			try
			{
				var sCustNo = Customer_No?.Text ?? "";
				var sCustName = Customer_Name?.Text ?? "";
				var sOrderNo = Order_No?.Text ?? "";
				var sShipName = Ship_To_Name?.Text ?? "";
				var sShip_Inv_No = ShipInv_No?.Text ?? "";
				var sCompleted = string.Empty;
				// && binds tighter than ||, so orders always honour the completed checkbox, while
				// quotations do so only under the CREATIVE customization or version 6900 and up;
				// other types send "0".
				if (trantp == 0 || trantp == 3 && (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0))
				{
					if (IncludeCompletedCheckBox.IsChecked)
					{
						sCompleted = "1";
					}
					else
					{
						sCompleted = "0";
					}
				}
				else
				{
					sCompleted = "0";
				}

				if (IncludedDateRangeCheckBox.IsChecked)
				{
					if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0 || GetofflineOrOnlineData.getoffline())
					{
						userInputs = new string[]{sCustNo, sCustName, sOrderNo, sShipName,
										DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"),
										trantp.ToString(), lastItemNo.ToString(), sCompleted, sShip_Inv_No};
					}
					else
					{
						userInputs = new string[]{sCustNo, sCustName, sOrderNo, sShipName, DateFrom.Date.ToString("yyyyMMdd"),
										DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), sCompleted};
					}

				}
				else
				{
					if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0 || GetofflineOrOnlineData.getoffline())
					{
						// With no date range the limits become "00010101" and "99991231", which
						// covers every date.
						userInputs = new string[]{sCustNo, sCustName, sOrderNo, sShipName, DateTime.MinValue.ToString("yyyyMMdd"),
										DateTime.MaxValue.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(),
										sCompleted, sShip_Inv_No};
					}
					else
					{
						userInputs = new string[]{sCustNo, sCustName, sOrderNo, sShipName, DateTime.MinValue.ToString("yyyyMMdd"),
										DateTime.MaxValue.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), sCompleted};
					}
				}
				// Elements 4 and 5 are dates as yyyyMMdd, 6 the type, 7 the offset and 8 the
				// completed flag.
				tempCollection = await SearchActivity.SearchOEDocument(userInputs);
			}
			catch (Exception ex)
			{
				// tempCollection stays null here, so the else branch below clears loadList and
				// paging stops.
				await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
			}

			if (tempCollection != null && tempCollection.Count > 0)
			{
				foreach (PostedInvoice ci in tempCollection)
				{
					// Rows already held are skipped, so an overlapping page adds no duplicates.
					if (!searchResult.Contains(ci))
					{
						searchResult.Add(ci);
					}
				}
			}
			else
			{
				loadList = false;
			}
			// If the first page holds 20 rows, the next scroll sends "20" as the offset.
			lastItemNo = searchResult.Count;
			// Only orders show the on-hold column; each row's width is set too so the row
			// templates line up with the header.
			if (trantp == 0)//OnHold
			{
				OnHoldHeaderWidth.Width = new GridLength(0.9, GridUnitType.Star);
				orderNoHeader.Margin = new Thickness(0);
				custNoHeader.Margin = new Thickness(0);
				foreach (var so in searchResult)
				{
					so.OnHoldColumnWidth = new GridLength(0.9, GridUnitType.Star);
				}
			}
			else
			{
				// Zero width hides the column, and the -1.5 margins let the neighbouring headers
				// close the gap.
				OnHoldHeaderWidth.Width = 0;
				orderNoHeader.Margin = new Thickness(0, 0, -1.5, 0);
				custNoHeader.Margin = new Thickness(-1.5, 0, 0, 0);
				foreach (var si in searchResult)
				{
					si.OnHoldColumnWidth = 0;
				}
			}

			if (!ShowNewListView)
				Document_List.ItemsSource = searchResult;
			else
				Document_List_NewForShipInv.ItemsSource = searchResult;
			// Later scroll refreshes now append to these rows instead of starting over.
			needRenew = false;

		}

		private void initPicker()
		{
			DateFrom.Date = dateFrom;
			DateTo.Date = dateTo;
			// Entries appear only for types the account can load, in the order quotation, order,
			// shipped, invoiced, and the first one selects the initial type.
			var sourceList = new List<String>();
			if (WS.canLoadQUOT)
				sourceList.Add(StringResources.lbl_quotation);
			if (WS.canLoadOrder)
				sourceList.Add(StringResources.lbl_Order);
			if (WS.canLoadShip)
				sourceList.Add(StringResources.lbl_Shipped);
			if (WS.canLoadInv)
				sourceList.Add(StringResources.lbl_Invoiced);
			completePicker.ItemsSource = sourceList;
			completePicker.SelectedIndex = 0;

			if (completePicker.SelectedItem.ToString() == StringResources.lbl_quotation)
				trantp = 3;

			if (completePicker.SelectedItem.ToString() == StringResources.lbl_Order)
				trantp = 0;

			if (completePicker.SelectedItem.ToString() == StringResources.lbl_Shipped)
				trantp = 1;

			if (completePicker.SelectedItem.ToString() == StringResources.lbl_Invoiced)
				trantp = 2;

		}

		async void SearchButtonClicked(object sender, EventArgs ev)
		{
			// Runs on the main thread; the handler is detached so repeat taps are ignored while
			// the search awaits, then reattached.
			Device.BeginInvokeOnMainThread(async () =>
				{
					((Button)sender).Clicked -= SearchButtonClicked;

					var sCustNo = Customer_No?.Text ?? "";
					var sCustName = Customer_Name?.Text ?? "";
					var sOrderNo = Order_No?.Text ?? "";
					var sShipName = Ship_To_Name?.Text ?? "";
					var sShip_Inv_No = ShipInv_No?.Text ?? "";
					// The picker is read again here because the user may have changed the type
					// since initPicker ran.
					if (completePicker.SelectedItem.ToString() == StringResources.lbl_quotation)
						trantp = 3;

					if (completePicker.SelectedItem.ToString() == StringResources.lbl_Order)
						trantp = 0;

					if (completePicker.SelectedItem.ToString() == StringResources.lbl_Shipped)
						trantp = 1;

					if (completePicker.SelectedItem.ToString() == StringResources.lbl_Invoiced)
						trantp = 2;

					var sCompleted = string.Empty;
					if (trantp == 0 || trantp == 3 && (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0))
					{
						if (IncludeCompletedCheckBox.IsChecked)
						{
							sCompleted = "1";
						}
						else
						{
							sCompleted = "0";
						}
					}
					else
					{
						sCompleted = "0";
					}

					if (IncludedDateRangeCheckBox.IsChecked)
					{
						if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0 || GetofflineOrOnlineData.getoffline())
						{
							userInputs = new string[]{sCustNo, sCustName, sOrderNo, sShipName,
											DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"),
											trantp.ToString(), lastItemNo.ToString(), sCompleted, sShip_Inv_No};
						}
						else
						{
							userInputs = new string[]{sCustNo, sCustName, sOrderNo, sShipName, DateFrom.Date.ToString("yyyyMMdd"),
											DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), sCompleted};
						}

					}
					else
					{
						if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0 || GetofflineOrOnlineData.getoffline())
						{
							userInputs = new string[]{sCustNo, sCustName, sOrderNo, sShipName, DateTime.MinValue.ToString("yyyyMMdd"),
											DateTime.MaxValue.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(),
											sCompleted, sShip_Inv_No};
						}
						else
						{
							userInputs = new string[]{sCustNo, sCustName, sOrderNo, sShipName, DateTime.MinValue.ToString("yyyyMMdd"),
											DateTime.MaxValue.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), sCompleted};
						}
					}


					// Forces a fresh list from offset 0 instead of appending to the earlier
					// search's rows.
					needRenew = true;
					await refreshDocumentListView(userInputs);
					((Button)sender).Clicked += SearchButtonClicked;
				});
		}


	}
}
