/*
 * Checks a quantity typed into an entry on the item-editing page and, when it is accepted, writes
 * it to the shared item being edited, Utility.temp_selectedItem. QuantityCheck handles both the
 * committed quantity and the ordered quantity. It rejects kitting items that have no kit number,
 * and quantities that are disallowed or badly formatted. It then converts the quantity to stock
 * units and asks HasEnoughCommitQtyInLocation or HasEnoughQtyInLocation whether the location
 * covers it, either for the item itself or for each component of its kit. A shortfall either
 * blocks the change or, for items that allow negative stock, asks the user to confirm; the save
 * handlers store the ship date and start the page save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
	public partial class EditItem : ContentPage
	{
		/// <summary>
		/// The property name picks the field to compare against: "CommitQuantity" or "Quantity".
		/// The temp_qty argument is the already-parsed new value. e.VisualElement must be an Entry,
		/// because every rejection path casts it and writes the old value back into its Text.
		/// </summary>
		async Task QuantityCheck(string property, double temp_qty, FocusEventArgs e)
		{
			double originalPropertyValue = 0;
			if (property == "CommitQuantity")
			{
				originalPropertyValue = Utility.temp_selectedItem.quantityCommit;
			}
			else if (property == "Quantity")
			{
				originalPropertyValue = Utility.temp_selectedItem.quantity;
			}
			// An unchanged value skips every check, alert and stock lookup, so leaving the entry
			// without editing it does nothing.
			if (originalPropertyValue != (temp_qty))
			{
				// The kit branches below find the kit by KittingNo, so a kitting item needs that
				// number before any quantity can be checked.
				if (Utility.temp_selectedItem.IsKittingItem && string.IsNullOrEmpty(Utility.temp_selectedItem.KittingNo))
				{
					await DisplayAlert(StringResources.prompt_error, StringResources.msg_InputKittingNo, StringResources.prompt_ok);
					((Xamarin.Forms.Entry)(e.VisualElement)).Text = originalPropertyValue.ToString();
					return;
				}

				// The serial flag is passed along, and the else branch at the end shows a
				// serial-specific or general whole-number error, then resets the entry.
				if (Utility.IsAllowedQty(temp_qty.ToString(), Utility.temp_selectedItem.hasSerial))
				{
					// This check reads the raw entry text rather than temp_qty, so the typed
					// format itself is judged.
					if (!Utility.IsCorrectQtyFormat(((Xamarin.Forms.Entry)(e.VisualElement)).Text))
					{
						await DisplayAlert(StringResources.prompt_error, StringResources.err_invalidQtyDecimals, StringResources.prompt_ok);
						((Xamarin.Forms.Entry)(e.VisualElement)).Text = originalPropertyValue.ToString();
						return;
					}
					try
					{
						if (property == "CommitQuantity")
						{
							bool CheckCommitQty = false;
							if (!Utility.temp_selectedItem.IsKittingItem)
							{
								// Converts to stock units through the rate of the line's current
								// unit: 3 in a unit with convertRate 12 gives 36. First() throws
								// if the unit is missing from oeuomListConv, and the catch below
								// turns that into an alert.
								var temp_convRate = (decimal)((temp_qty) * Utility.temp_selectedItem.oeuomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().convertRate);
								// The original committed quantity and the original factor,
								// together with the original location, are passed to the stock
								// check alongside the new figure.
								var original_convRate = (decimal)(Utility.temp_selectedItem.originalquantityCommit * Utility.temp_selectedItem.originalconvertFactor);
								var returnInfo = await HasEnoughCommitQtyInLocation(Utility.temp_selectedItem.itemNo,
																	Utility.temp_selectedItem.location, temp_convRate,
																	Utility.temp_selectedItem.originallocation, original_convRate);
								// Item1 tells whether stock is sufficient. Item2 is only used in
								// the kit branches, as the figure shown for each component that is
								// short.
								bool EnoughCommit = returnInfo.Item1;
								if (!EnoughCommit)
								{
									// Without AllowNegative this is a hard error and
									// CheckCommitQty stays false. With it, OK on the warning
									// accepts the value and Cancel rejects it.
									if (!Utility.temp_selectedItem.AllowNegative)
									{
										await DisplayAlert(StringResources.prompt_error,
															string.Format(StringResources.err_notEnoughStock,
																Utility.temp_selectedItem.itemNo, qtyInLocation.ToString(),
																Utility.temp_selectedItem.oeuomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().unit),
															StringResources.prompt_ok);
									}
									else
									{
										var popUpResult = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_ShipItemQtyBelowZero, StringResources.prompt_ok, StringResources.prompt_cancel);
										if (popUpResult)
										{
											CheckCommitQty = true;
										}
									}
								}
								else
								{
									CheckCommitQty = true;
								}
							}
							else if (!string.IsNullOrEmpty(Utility.temp_selectedItem.KittingNo) && tempKittingItem.Kits != null)
							{
								// First() throws if no loaded kit has this number, and the
								// exception ends up in the catch below.
								var currentKit = tempKittingItem.Kits.Where(x => x.KittingNo == Utility.temp_selectedItem.KittingNo).First();
								List<KitComponent> components = currentKit.Component.ToList();
								List<string> KitCompNoNeedRetrieve = new List<string>();
								foreach (KitComponent component in components)
								{
									// Components missing from the WS.OEItems cache are gathered so
									// that one service call fetches them all. Appending the
									// results to the cache lets the First() lookups below find
									// each component.
									if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
									{
										KitCompNoNeedRetrieve.Add(component.ItemNo);
									}
								}
								if (KitCompNoNeedRetrieve.Count > 0)
								{
									List<OEItemInfo> KitCompInfoToBeRetrived = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, KitCompNoNeedRetrieve);
									foreach (OEItemInfo KitCompInfo in KitCompInfoToBeRetrived)
									{
										WS.OEItems.Add(KitCompInfo);
									}
								}
								// Each component is checked on its own, and any that allow
								// negative stock are skipped.
								List<Tuple<string, decimal>> componentNotEnoughStock = new List<Tuple<string, decimal>>();
								foreach (KitComponent component in components)
								{
									if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().allowNegative == false)
									{
										// Scales the kit quantity down to component stock units.
										// For example, 2 kits × parent rate 1 × 3 per kit ×
										// component unit rate 6 gives 36.
										var temp_convRate = Convert.ToDecimal(temp_qty) * (decimal)Utility.temp_selectedItem.oeuomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().convertRate
																* Convert.ToDecimal(component.Qty)
																* (decimal)WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(u => u.unit == component.UoM).First().convertRate;
										// The original figure is computed in double and cast to
										// decimal at the call, while the new figure is computed in
										// decimal throughout.
										var original_convRate = Utility.temp_selectedItem.originalquantityCommit * Utility.temp_selectedItem.originalconvertFactor
																* Convert.ToDouble(component.Qty)
																* WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(u => u.unit == component.UoM).First().convertRate;
										var returnInfo = await HasEnoughCommitQtyInLocation(component.ItemNo,
																Utility.temp_selectedItem.location, temp_convRate,
																Utility.temp_selectedItem.originallocation, (decimal)original_convRate);
										bool EnoughCommit = returnInfo.Item1;
										if (!EnoughCommit)
										{
											componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, returnInfo.Item2));
										}
									}
								}

								// All short components go into one message, one line each, and the
								// parent item decides what happens next.
								if (componentNotEnoughStock.Count > 0)
								{
									string msg = string.Format(StringResources.msg_componentNotEnoughStock, Utility.temp_selectedItem.itemNo);
									foreach (Tuple<string, decimal> componentFail in componentNotEnoughStock)
									{
										// The shortage figure carries the unit of the parent kit
										// item's pricing UOM (puom), looked up in the
										// component's unit list.
										msg = msg + Environment.NewLine + string.Format(StringResources.msg_componentInStock, componentFail.Item2.ToString() + WS.OEItems.Where(c => c.itemNo == componentFail.Item1).First().uomListConv.Where(u => u.unit == WS.OEItems.Where(i => i.itemNo == Utility.temp_selectedItem.itemNo).First().puom).First().unit, componentFail.Item1);
									}
									// The parent's AllowNegative decides between blocking and
									// asking, even though only components without allowNegative
									// were checked.
									if (!Utility.temp_selectedItem.AllowNegative)
									{
										await DisplayAlert(StringResources.prompt_error, msg, StringResources.prompt_ok);
									}
									else
									{
										msg = msg + Environment.NewLine + StringResources.msg_itemsStockWillBeNegative;
										bool popUpResult = await DisplayAlert(StringResources.prompt_warn, msg, StringResources.prompt_ok, StringResources.prompt_cancel);
										if (popUpResult)
										{
											CheckCommitQty = true;
										}
									}
								}
								else
								{
									CheckCommitQty = true;
								}
							}
							// A value that was rejected or cancelled is not written back here, and
							// the entry is reset to the value the line keeps.
							if (CheckCommitQty)
							{
								Utility.temp_selectedItem.quantityCommit = temp_qty;
							}
							else
							{
								((Xamarin.Forms.Entry)(e.VisualElement)).Text = originalPropertyValue.ToString();
							}
						}
						else if (property == "Quantity")
						{
							// Here CheckCommitQty means the ordered quantity was accepted.
							bool CheckCommitQty = false;
							// This is true when a document type is set, the next stage is ship or
							// ship-and-invoice, and the sale is not being edited. In that case
							// each check also receives the converted committed quantity.
							bool OE_OrderToShipOrShipInv = (Sale.currentDocType != -1 && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && !Sale.isEdit);
							if (!Utility.temp_selectedItem.IsKittingItem)
							{
								var temp_convRate = (decimal)((temp_qty) * Utility.temp_selectedItem.oeuomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().convertRate);
								// The placeholder is replaced by one of the two calls below.
								var returnInfo = new Tuple<bool, decimal>(false, 0);
								if (!OE_OrderToShipOrShipInv)
								{
									returnInfo = await HasEnoughQtyInLocation(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, temp_convRate);
								}
								else
								{
									// Uses the current quantityCommit and the current unit rate,
									// not the original values used in the commit branch.
									var orig_convRate = (decimal)(Utility.temp_selectedItem.quantityCommit * Utility.temp_selectedItem.oeuomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().convertRate);
									returnInfo = await HasEnoughQtyInLocation(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, temp_convRate, orig_convRate);
								}
								bool EnoughQty = returnInfo.Item1;
								if (!EnoughQty)
								{
									if (!Utility.temp_selectedItem.AllowNegative)
									{
										await DisplayAlert(StringResources.prompt_error,
															string.Format(StringResources.err_notEnoughStock,
																Utility.temp_selectedItem.itemNo, qtyInLocation.ToString(),
																Utility.temp_selectedItem.oeuomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().unit),
															StringResources.prompt_ok);
									}
									else
									{
										var popUpResult = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_ShipItemQtyBelowZero, StringResources.prompt_ok, StringResources.prompt_cancel);
										if (popUpResult)
										{
											CheckCommitQty = true;
										}
									}
								}
								else
								{
									CheckCommitQty = true;
								}
							}
							else if (!string.IsNullOrEmpty(Utility.temp_selectedItem.KittingNo) && tempKittingItem.Kits != null)
							{
								var currentKit = tempKittingItem.Kits.Where(x => x.KittingNo == Utility.temp_selectedItem.KittingNo).First();
								List<KitComponent> components = currentKit.Component.ToList();
								List<string> KitCompToBeRetrived = new List<string>();
								foreach (KitComponent component in components)
								{
									if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
									{
										KitCompToBeRetrived.Add(component.ItemNo);
									}
								}
								if (KitCompToBeRetrived.Count > 0)
								{
									List<OEItemInfo> KitCompInfo = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, KitCompToBeRetrived);
									foreach (OEItemInfo KitComp in KitCompInfo)
									{
										WS.OEItems.Add(KitComp);
									}
								}
								List<Tuple<string, decimal>> componentNotEnoughStock = new List<Tuple<string, decimal>>();
								foreach (KitComponent component in components)
								{
									// Components that allow negative stock are skipped, and the
									// rest are measured in their own stock units as in the commit
									// branch.
									if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().allowNegative == false)
									{
										var temp_convRate = (decimal)temp_qty * (decimal)Utility.temp_selectedItem.oeuomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().convertRate
																* Convert.ToDecimal(component.Qty)
																* (decimal)WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(u => u.unit == component.UoM).First().convertRate;
										var returnInfo = new Tuple<bool, decimal>(false, 0);
										if (!OE_OrderToShipOrShipInv)
										{
											returnInfo = await HasEnoughQtyInLocation(component.ItemNo,
																Utility.temp_selectedItem.location, temp_convRate);
										}
										else
										{
											// The committed figure is scaled through the same
											// chain as the new one: parent rate, quantity per kit
											// and component unit rate.
											var orig_convRate = (decimal)Utility.temp_selectedItem.quantityCommit * (decimal)Utility.temp_selectedItem.oeuomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().convertRate
																* Convert.ToDecimal(component.Qty)
																* (decimal)WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(u => u.unit == component.UoM).First().convertRate;
											returnInfo = await HasEnoughQtyInLocation(component.ItemNo,
																Utility.temp_selectedItem.location, temp_convRate, orig_convRate);
										}

										bool EnoughQty = returnInfo.Item1;
										if (!EnoughQty)
										{
											componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, returnInfo.Item2));
										}
									}
								}

								if (componentNotEnoughStock.Count > 0)
								{
									string msg = string.Format(StringResources.msg_componentNotEnoughStock, Utility.temp_selectedItem.itemNo);
									foreach (Tuple<string, decimal> componentFail in componentNotEnoughStock)
									{
										msg = msg + Environment.NewLine + string.Format(StringResources.msg_componentInStock, componentFail.Item2.ToString() + WS.OEItems.Where(c => c.itemNo == componentFail.Item1).First().uomListConv.Where(u => u.unit == WS.OEItems.Where(i => i.itemNo == Utility.temp_selectedItem.itemNo).First().puom).First().unit, componentFail.Item1);
									}
									if (!Utility.temp_selectedItem.AllowNegative)
									{
										await DisplayAlert(StringResources.prompt_error, msg, StringResources.prompt_ok);
									}
									else
									{
										msg = msg + Environment.NewLine + StringResources.msg_itemsStockWillBeNegative;
										bool popUpResult = await DisplayAlert(StringResources.prompt_warn, msg, StringResources.prompt_ok, StringResources.prompt_cancel);
										if (popUpResult)
										{
											CheckCommitQty = true;
										}
									}
								}
								else
								{
									CheckCommitQty = true;
								}
							}
							// The discount amount is stored as text, equal to quantity times the
							// per-unit discount: 4 × 2.5 gives "10".
							if (CheckCommitQty)
							{
								Utility.temp_selectedItem.quantity = temp_qty;
								Utility.temp_selectedItem.discountAmt = (temp_qty * Convert.ToDouble(Utility.temp_selectedItem.discount)).ToString();
							}
							// This is reached whether or not the quantity was accepted. In the
							// shipping stages, when the parent tabbed page is not editing, it
							// returns before repricing. Parent must be a Lot_Serial_TabbedPage for
							// the cast.
							if (Sale.currentDocType != -1 && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && !((Lot_Serial_TabbedPage)Parent).isEdit)
							{
								return;
							}
							// The price is reloaded only when editUnitPrice is false, using the
							// current type, the customer and the promotion flag.
							if (!Utility.temp_selectedItem.editUnitPrice)
							{
								await Utility.temp_selectedItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, Utility.temp_selectedItem.UsedPromotionExists);
							}
						}
					}
					catch (Exception ex)
					{
						// Service failures and First() misses on units or items all end here as an
						// alert, and the entry text is left as typed.
						await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
					}
				}
				else
				{
					// IsAllowedQty rejected the value, so the message depends on whether the item
					// carries serials.
					if (Utility.temp_selectedItem.hasSerial)
					{
						await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotIntForSerialItem, StringResources.prompt_ok);
					}
					else
					{
						await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotInt, StringResources.prompt_ok);
					}
					((Xamarin.Forms.Entry)(e.VisualElement)).Text = originalPropertyValue.ToString();
				}
			}
		}

		#region SAVE

		/// <summary>
		/// Stores the picked date straight on the shared item being edited.
		/// </summary>
		private async void lineExpectedShipDate_DateSelected(object sender, DateChangedEventArgs e)
		{
			Utility.temp_selectedItem.lineExpectedShipDate = lineExpectedShipDate.Date;
		}

		/// <summary>
		/// The handler detaches itself while the save runs, so further taps during the await do not
		/// start a second save, and it is re-attached afterwards.
		/// </summary>
		private async void SAVE_Button_Clicked(object sender, EventArgs e)
		{
			((Button)sender).Clicked -= SAVE_Button_Clicked;
			// While an unfocus is in progress, the tap is only recorded in OKButtonAsUnfocus
			// instead of saving.
			if (!InUnfocus)
			{
				await SaveThisPage();
			}
			else
			{
				OKButtonAsUnfocus = true;
			}

			((Button)sender).Clicked += SAVE_Button_Clicked;
		}
		#endregion
	}
}
