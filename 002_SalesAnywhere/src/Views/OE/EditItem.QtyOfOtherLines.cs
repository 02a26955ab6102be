/*
 * Totals how much of each item, per location, the sale's other lines take up, leaving out the line
 * being edited, so that line's quantity can be checked against the rest of the document. A first
 * pass over the shared sale line list creates one zeroed entry per item and location, expanding
 * kit lines into their components and fetching kit definitions from the web service when needed. A
 * second pass adds each line's quantity and committed quantity to those entries in base units,
 * fetching any missing component item data first. The result is stored in a field and reused until
 * that field is null again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ZXing;
using Device = Xamarin.Forms.Device;

namespace SalesAnywhere.Views.OE
{

    public partial class EditItem : ContentPage
    {
        /// <summary>
        /// Builds the list only while QtyAndCommitQtyNotIncludedThis is null; a non-null field is
        /// returned as is, so the totals reflect the sale lines as they stood when it was first
        /// built. As side effects it may add kit definitions to tempKittingItemsList and item data
        /// to WS.OEItems.
        /// </summary>
        private async Task<List<itemSameLocation>> GetQtyAndCommitQtyNotIncludedThis()
        {
            if (QtyAndCommitQtyNotIncludedThis == null)
            {
                QtyAndCommitQtyNotIncludedThis = new List<itemSameLocation>();

                // First pass: creates the entries only, leaving their quantities at zero, so the
                // second pass can find a target for every line it adds up.
                for (int i = 0; i < Utility.saleItemCollection.Count; i++)
                {
                    // Skips the line at selectedItemIndex, the one being edited, and every line
                    // whose itemType is not "1".
                    if (i != selectedItemIndex && Utility.saleItemCollection[i].itemType == "1")
                    {
                        if (!Utility.saleItemCollection[i].IsKittingItem)
                        {
                            // Keeps one entry per item number and location pair; a second line for
                            // the same item and location reuses the existing entry.
                            if (QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == Utility.saleItemCollection[i].itemNo && x.location == Utility.saleItemCollection[i].location).ToList().Count <= 0)
                            {
                                itemSameLocation QtyAndCommtiobj = new itemSameLocation();
                                QtyAndCommtiobj.itemNo = Utility.saleItemCollection[i].itemNo;
                                QtyAndCommtiobj.location = Utility.saleItemCollection[i].location;

                                QtyAndCommitQtyNotIncludedThis.Add(QtyAndCommtiobj);
                            }
                            // When an unposted invoice is being edited and the line was moved to
                            // another location, an entry for its original location is also needed,
                            // because the second pass takes the original commitment back off that
                            // location.
                            if (Sale.currentDocType != -1 && Sale.isEdit && Sale.invoice != null && Sale.invoice.postFlag == 0)
                            {
                                if (!string.IsNullOrEmpty(Utility.saleItemCollection[i].originallocation))
                                {
                                    if (Utility.saleItemCollection[i].location != Utility.saleItemCollection[i].originallocation && QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == Utility.saleItemCollection[i].itemNo && x.location == Utility.saleItemCollection[i].originallocation).ToList().Count <= 0)
                                    {
                                        itemSameLocation QtyAndCommtiobj3 = new itemSameLocation();
                                        QtyAndCommtiobj3.itemNo = Utility.saleItemCollection[i].itemNo;
                                        QtyAndCommtiobj3.location = Utility.saleItemCollection[i].originallocation;
                                        QtyAndCommitQtyNotIncludedThis.Add(QtyAndCommtiobj3);
                                    }
                                }
                            }
                        }
                        else
                        {

                            // Kit definitions are fetched once per kit item number and kept in
                            // tempKittingItemsList for the following lines and the second pass.
                            if (tempKittingItemsList.Where(x => x.ItemNo == Utility.saleItemCollection[i].itemNo).Count() == 0)
                            {
                                var result = await WS.GetKittingItem(Utility.saleItemCollection[i].itemNo, WS.currentDBID, WS.currentCompanyName);

                                // A definition with no kits is not kept, so the same item number
                                // is asked for again by the next kit line that has it.
                                if (result.Kits != null)
                                {
                                    tempKittingItemsList.Add(result);
                                }
                            }

                            // Kit lines with an empty KittingNo get no entries here and are also
                            // skipped by the second pass, so they add nothing to the totals.
                            if (!string.IsNullOrEmpty(Utility.saleItemCollection[i].KittingNo))
                            {
                                foreach (var component in tempKittingItemsList.Where(x => x.ItemNo == Utility.saleItemCollection[i].itemNo).First().Kits.Where(b => b.KittingNo == Utility.saleItemCollection[i].KittingNo).First().Component.ToList())
                                {
                                    // Each component gets an entry at the kit line's location,
                                    // under the component's own item number, because kit stock is
                                    // counted per component.
                                    if (QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == component.ItemNo && x.location == Utility.saleItemCollection[i].location).ToList().Count <= 0)
                                    {
                                        itemSameLocation QtyAndCommtiobj = new itemSameLocation();
                                        QtyAndCommtiobj.itemNo = component.ItemNo;
                                        QtyAndCommtiobj.location = Utility.saleItemCollection[i].location;
                                        QtyAndCommitQtyNotIncludedThis.Add(QtyAndCommtiobj);
                                    }
                                    // Same original location entry as for plain lines, but here it
                                    // is added without checking for an existing entry at that
                                    // location.
                                    if (Sale.currentDocType != -1 && Sale.isEdit && Sale.invoice != null && Sale.invoice.postFlag == 0)
                                    {
                                        if (!string.IsNullOrEmpty(Utility.saleItemCollection[i].originallocation))
                                        {
                                            if (Utility.saleItemCollection[i].location != Utility.saleItemCollection[i].originallocation)
                                            {
                                                itemSameLocation QtyAndCommtiobj3 = new itemSameLocation();
                                                QtyAndCommtiobj3.itemNo = component.ItemNo;
                                                QtyAndCommtiobj3.location = Utility.saleItemCollection[i].originallocation;
                                                QtyAndCommitQtyNotIncludedThis.Add(QtyAndCommtiobj3);
                                            }
                                        }
                                    }

                                }

                            }
                        }
                    }
                }

                // Second pass: adds each other line's amounts into the entries made above, found
                // by item number and trimmed location.
                for (int i = 0; i < Utility.saleItemCollection.Count; i++)
                {
                    if (Utility.saleItemCollection[i].itemType == "1" && i != selectedItemIndex)
                    {
                        if (!Utility.saleItemCollection[i].IsKittingItem)
                        {
                            // Quantities are turned into base units by the line's convertFactor;
                            // for example 2 of a unit with factor 12 adds 24 to the entry.
                            QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == Utility.saleItemCollection[i].itemNo && x.location.Trim() == Utility.saleItemCollection[i].location.Trim()).First().quantity += Utility.saleItemCollection[i].quantity * Utility.saleItemCollection[i].convertFactor;
                            // A currentDocType of -1 adds the full committed quantity with no
                            // adjustment for an earlier saved version of the line.
                            if (Sale.currentDocType == -1)
                            {
                                QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == Utility.saleItemCollection[i].itemNo && x.location.Trim() == Utility.saleItemCollection[i].location.Trim()).First().quantityCommit += Utility.saleItemCollection[i].quantityCommit * Utility.saleItemCollection[i].convertFactor;
                            }
                            else if (Sale.isEdit && Sale.invoice != null && Sale.invoice.postFlag == 0 && Utility.saleItemCollection[i].lineNo != "-1")
                            {
                                // For a saved line (lineNo not "-1") on an unposted invoice, the
                                // commitment it held before editing is already counted elsewhere,
                                // so only the change is added.
                                if (!string.IsNullOrEmpty(Utility.saleItemCollection[i].originallocation) && Utility.saleItemCollection[i].location == Utility.saleItemCollection[i].originallocation)
                                {
                                    // Same location: adds the difference between new and original
                                    // commitment; for example new 5 with factor 1 and original 3
                                    // with factor 1 adds 2.
                                    QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == Utility.saleItemCollection[i].itemNo && x.location.Trim() == Utility.saleItemCollection[i].location.Trim()).First().quantityCommit += Utility.saleItemCollection[i].quantityCommit * Utility.saleItemCollection[i].convertFactor - Utility.saleItemCollection[i].originalquantityCommit * Utility.saleItemCollection[i].originalconvertFactor;
                                }
                                else
                                {
                                    // Moved line: the new commitment goes to the current location
                                    // and the original one is taken off the original location;
                                    // with new 5 and original 3 the current location gains 5 and
                                    // the original loses 3.
                                    QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == Utility.saleItemCollection[i].itemNo && x.location.Trim() == Utility.saleItemCollection[i].location.Trim()).First().quantityCommit += Utility.saleItemCollection[i].quantityCommit * Utility.saleItemCollection[i].convertFactor;
                                    QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == Utility.saleItemCollection[i].itemNo && x.location.Trim() == Utility.saleItemCollection[i].originallocation.Trim()).First().quantityCommit -= Utility.saleItemCollection[i].originalquantityCommit * Utility.saleItemCollection[i].originalconvertFactor;
                                }
                            }
                            else
                            {
                                QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == Utility.saleItemCollection[i].itemNo && x.location.Trim() == Utility.saleItemCollection[i].location.Trim()).First().quantityCommit += Utility.saleItemCollection[i].quantityCommit * Utility.saleItemCollection[i].convertFactor;
                            }
                        }
                        else if (!string.IsNullOrEmpty(Utility.saleItemCollection[i].KittingNo))
                        {
                            // Looks up the component list of this kit in the cached definitions,
                            // matching first the item number and then KittingNo.
                            var components = tempKittingItemsList.Where(x => x.ItemNo == Utility.saleItemCollection[i].itemNo).First()
                                .Kits.Where(b => b.KittingNo == Utility.saleItemCollection[i].KittingNo).First()
                                .Component.ToList<KitComponent>();

                            // Collects component item numbers not yet in WS.OEItems, since their
                            // unit conversion lists are needed for the sums below.
                            var notExistOEItemInfo = new List<string>();

                            foreach (var component in components)
                            {
                                if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                                {
                                    notExistOEItemInfo.Add(component.ItemNo);
                                }
                            }

                            // Missing items are fetched in one call for the selected customer and
                            // appended to WS.OEItems, so later lines and later calls find them
                            // there.
                            if (notExistOEItemInfo.Count > 0)
                            {
                                var results = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, notExistOEItemInfo);

                                foreach (var item in results)
                                {
                                    WS.OEItems.Add(item);
                                }
                            }

                            foreach (var component in components)
                            {
                                // Component base quantity equals line quantity, times line
                                // convertFactor, times the component's Qty in the kit, times the
                                // convertRate of the component's UoM; for example 3 kits, factor
                                // 1, 2 per kit and rate 6 add 36.
                                QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == component.ItemNo && x.location == Utility.saleItemCollection[i].location).First().quantity += Utility.saleItemCollection[i].quantity * Utility.saleItemCollection[i].convertFactor * Convert.ToDouble(component.Qty) * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate;
                                if (Sale.currentDocType == -1)
                                {
                                    QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == component.ItemNo && x.location == Utility.saleItemCollection[i].location).First().quantityCommit += Utility.saleItemCollection[i].quantityCommit * Utility.saleItemCollection[i].convertFactor * Convert.ToDouble(component.Qty) * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate;
                                }
                                else if (Sale.isEdit && Sale.invoice != null && Sale.invoice.postFlag == 0 && Utility.saleItemCollection[i].lineNo != "-1")
                                {
                                    // Same commit rules as for plain lines, with every commitment
                                    // scaled by the component's Qty and UoM rate.
                                    if (!string.IsNullOrEmpty(Utility.saleItemCollection[i].originallocation) && Utility.saleItemCollection[i].location == Utility.saleItemCollection[i].originallocation)
                                    {
                                        QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == component.ItemNo && x.location == Utility.saleItemCollection[i].location).First().quantityCommit += Utility.saleItemCollection[i].quantityCommit * Utility.saleItemCollection[i].convertFactor * Convert.ToDouble(component.Qty) * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate - Utility.saleItemCollection[i].originalquantityCommit * Utility.saleItemCollection[i].originalconvertFactor * Convert.ToDouble(component.Qty) * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate;
                                    }
                                    else
                                    {
                                        QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == component.ItemNo && x.location == Utility.saleItemCollection[i].location).First().quantityCommit += Utility.saleItemCollection[i].quantityCommit * Utility.saleItemCollection[i].convertFactor * Convert.ToDouble(component.Qty) * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate;
                                        // The original commitment, scaled by the same component
                                        // Qty and rate, is taken off the entry for the original
                                        // location.
                                        QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == component.ItemNo && x.location == Utility.saleItemCollection[i].originallocation).First().quantityCommit -= Utility.saleItemCollection[i].originalquantityCommit * Utility.saleItemCollection[i].originalconvertFactor * Convert.ToDouble(component.Qty) * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate;
                                    }
                                }
                                else
                                {
                                    QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == component.ItemNo && x.location == Utility.saleItemCollection[i].location).First().quantityCommit += Utility.saleItemCollection[i].quantityCommit * Utility.saleItemCollection[i].convertFactor * Convert.ToDouble(component.Qty) * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate;
                                }
                            }

                        }
                    }
                }
            }
            // Returns the cached list, which is either the one just built or the one kept from an
            // earlier call.
            return QtyAndCommitQtyNotIncludedThis;
        }
    }
}
