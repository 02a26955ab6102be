/*
 * Loads an earlier invoice's lines into the current order and adds scanned items, including
 * promotion headers and kit headers, to the shared sale collections. LoadInfoFromInvoice fetches
 * the invoice through WS and may drop lines whose location the user cannot access. It stamps every
 * line with the default location and the last promotion, appends lines not already in the sale
 * under the same promotion to Utility.addedItemCollection, and reprices the existing lines they
 * match. AddItem resolves a scanned string to an item, UOM and access flag, then either increments
 * matching existing lines or creates a new priced line. For kit headers it gathers each component,
 * may split between kit and BOM through Utility.SplitInBom, and ties header and components
 * together under one new kitting group Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        /// <summary>
        /// Loads the lines of invoice DocNo into the order. The progress indicator is switched on
        /// at the start and switched off in the finally block on every path. Any exception is shown
        /// as an alert and is not rethrown.
        /// </summary>
        async Task LoadInfoFromInvoice(string DocNo)
        {
            try
            {
                progress.On();

                // The returned info.saleItems list is changed in place by every step below, so
                // later steps see the filtered and stamped lines.
                InvoiceInfo info = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(DocNo, 3, string.Empty, false);

                // Locations are overwritten with the default location before the rights check
                // runs, so the check tests the default location on each line.
                foreach (var item in info.saleItems)
                    item.location = Utility.defaultLocation;

                if (Utility.CheckDtlLocationsRight(info.saleItems) == false)
                {
                    // If the user confirms, lines whose location is not in WS.CanAccessLocation
                    // are removed. If the user cancels, every line is kept.
                    var result = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightNotLoadLine,
                                   StringResources.prompt_ok, StringResources.prompt_cancel);
                    if (result == true)
                    {
                        // Iterating a ToList copy lets Remove change info.saleItems without
                        // invalidating the running enumerator.
                        var temp = info.saleItems.ToList();
                        foreach (var item in temp)
                        {
                            if (!WS.CanAccessLocation.Contains(item.location))
                            {
                                info.saleItems.Remove(item);
                            }
                        }
                    }
                }

                await Utility.PrepareDocumentInfo(info);

                var invoiceSaleItemList = info.saleItems;
                // After PrepareDocumentInfo, every line gets Utility.LastPromotion and its own
                // quantity as the promotion minimum. The location is set to the default again
                // here.
                invoiceSaleItemList.ForEach(a =>
                {
                    a.UsedPromotion = Utility.LastPromotion;
                    a.MinQtyForPromotion = a.quantity;
                    a.location = Utility.defaultLocation;
                });


                List<SaleItem> promotionHeaderList = null;
                // The query is lazy, so it is turned into promotionHeaderList before RemoveAll
                // changes the same list; a later enumeration would see the shortened list and find
                // nothing.
                var hasPromotion = invoiceSaleItemList.Where(a => Utility.saleItemCollection.Where(b => b.itemNo == a.itemNo && b.UsedPromotion != null && b.UsedPromotion.ID == a.UsedPromotion.ID).Any());
                if (hasPromotion.Any())
                {
                    promotionHeaderList = hasPromotion.ToList();
                }
                // Lines already in the sale with the same item and promotion ID are not added
                // again. Example: invoice lines A and B, with A already in the sale under the same
                // promotion ID; A goes to promotionHeaderList and only B becomes a new line.
                invoiceSaleItemList.RemoveAll(a => Utility.saleItemCollection.Where(b => b.itemNo == a.itemNo && b.UsedPromotion != null && b.UsedPromotion.ID == a.UsedPromotion.ID).Any());
                foreach (var item in invoiceSaleItemList)
                {
                    // Each new line gets stock info and isNew before it joins addedItemCollection,
                    // and Sale.hasEdit is set once per added line.
                    await Utility.AddStockInfo(item.itemNo);
                    item.isNew = true;
                    Utility.addedItemCollection.Add(item);
                    Sale.hasEdit = true;
                }

                if (promotionHeaderList != null)
                {
                    // Each existing sale line whose item number matches a kept invoice line, and
                    // which has a promotion, is repriced with LoadPrice's third argument set to
                    // true. The break stops after the first match, so each line is repriced at
                    // most once.
                    foreach (var item in Utility.saleItemCollection)
                    {
                        foreach (var headerItem in promotionHeaderList)
                        {
                            if (item.itemNo == headerItem.itemNo && item.UsedPromotionExists)
                            {
                                await item.LoadPrice(Utility.currentType, Utility.selectedCustomer, true);
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_warn, ex.Message, StringResources.prompt_ok);
            }
            finally
            {
                progress.Off();
            }

            // This runs after the finally block, so the page refreshes even when loading fails and
            // the error has been shown.
            OnAppearing();
        }

        /// <summary>
        /// Adds one unit of the scanned item. GetItemCodeFromBarcode returns the item number, a UOM
        /// string and an access flag. When access is false, the item is only listed as a
        /// Description search result and nothing is added.
        /// </summary>
        async Task AddItem(string itemString, bool isPromotion)
        {
            var itemAndUomAndCanAccess = await Utility.GetItemCodeFromBarcode(itemString);

            var readItem = Utility.searchedItemCollection.Where(x => x.itemNo == itemAndUomAndCanAccess.Item1).FirstOrDefault();
            if (itemAndUomAndCanAccess.Item3 == false)
            {
                CommonFunc.AddSearchedItem(readItem, CommonFunc.SearchedItemType.Description);
                return;
            }

            // This first line object is used for stock info and for comparing location and UOM
            // against existing lines. The branches below replace it before it is added.
            var tempItem = new SaleItem(readItem, 1, itemAndUomAndCanAccess.Item2, 1);
            await Utility.AddStockInfo(tempItem);

            if (isPromotion)
            {
                // In promotion mode, Item2 acts as a promotion ID. The header entry is looked up
                // by the text before the first '^', and the detail entry by the full value; for
                // example "P1^2" gives header ID "P1".
                var promotionHeaderItem = Utility.Promotions.Where(x => x.ID == itemAndUomAndCanAccess.Item2.Split('^').FirstOrDefault());
                var promotionDetailItem = Utility.Promotions.Where(x => x.ID == itemAndUomAndCanAccess.Item2);

                if (promotionHeaderItem.Any())
                {
                    // Existing promotion lines of Type "I" with the same item, location and UOM
                    // are each incremented by one, and the method returns without adding a line.
                    var itemCollection = Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo) && x.location.Equals(tempItem.location) && x.uom.Equals(tempItem.uom) &&
                                                                        x.UsedPromotion != null && tempItem.UsedPromotion != null && x.UsedPromotion.Type == "I");

                    if (itemCollection.Any())
                    {
                        foreach (var item in itemCollection)
                        {
                            item.IncreaseQuantity(1);

                            CommonFunc.AnimateThickFrame(item.ItemNumber);
                            Sale.hasEdit = true;

                            await CommonFunc.AddReadItem(item);
                            await CommonFunc.AddSearchedItem(item);

                            Utility.toLockIndex = null;
                        }
                        return;
                    }

                    // The matching entry from Utility.Promotions becomes the new line. Its
                    // quantity is reset to 1 and its UOM is taken from the detail entry whose
                    // DtlType is "Header".
                    tempItem = promotionHeaderItem.First();
                    tempItem.quantity = 1;
                    await Utility.AddStockInfo(tempItem);

                    var UOM = promotionDetailItem.Where(x => x.DtlType == "Header").Select(x => x.UOM).FirstOrDefault();

                    tempItem.isNew = true;
                    tempItem.uom = UOM;
                    await tempItem.LoadPrice(Utility.currentType, Utility.selectedCustomer);

                    Utility.addedItemCollection.Add(tempItem);
                    Sale.hasEdit = true;
                }
                else if (promotionDetailItem.Where(a => a.DtlType == "Header").Any())
                {
                    CommonFunc.AddSearchedItem(readItem, CommonFunc.SearchedItemType.Barcode);
                    return;

                }
                else
                {
                    CommonFunc.AddSearchedItem(readItem, CommonFunc.SearchedItemType.Description);
                    return;
                }

            }
            else
            {
                // Without a promotion, only lines with no promotion and the same item, location
                // and UOM are incremented.
                var itemCollection = Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo) && x.location.Equals(tempItem.location) && x.uom.Equals(tempItem.uom) &&
                                                                        x.UsedPromotion == null);

                if (itemCollection.Any())
                {
                    foreach (var item in itemCollection)
                    {
                        item.IncreaseQuantity(1);

                        CommonFunc.AnimateThickFrame(item.ItemNumber);
                        Sale.hasEdit = true;

                        await CommonFunc.AddReadItem(item);
                        await CommonFunc.AddSearchedItem(item);
                        Utility.toLockIndex = null;
                    }
                    return;
                }

                // The new line's base quantity comes from getBaseQtyUOM for the scanned UOM. The
                // uom is then set to the scanned UOM before stock and price are loaded.
                tempItem = new SaleItem(readItem, 1,Utility.getBaseQtyUOM(readItem,itemAndUomAndCanAccess.Item2)  , 1);
                tempItem.uom = itemAndUomAndCanAccess.Item2;
                await Utility.AddStockInfo(tempItem);
                await tempItem.LoadPrice(Utility.currentType, Utility.selectedCustomer);

                Utility.addedItemCollection.Add(tempItem);
                Sale.hasEdit = true;
            }


            // By this point the header line is already in addedItemCollection. Non-kit items are
            // simply listed as a Barcode search result; kit headers go on to component assembly.
            if (!tempItem.isKitting)
            {
                CommonFunc.AddSearchedItem(readItem, CommonFunc.SearchedItemType.Barcode);
            }
            else // kit header item
            {
                //combine kit before adding to added item collection
                List<KittingItem> componentsFailedToFind = new List<KittingItem>();
                KittingItem kit = Utility.kittingItemCollection.Where(a => a.ItemNo == tempItem.itemNo).FirstOrDefault();
                List<SaleItem> componentCollection = new List<SaleItem>();

                // Each component is searched in order: a non-kit sale line matching item, UOM and
                // location (a blank component location matches any); then any sale line with that
                // item; then a kit definition with GenPrintKit false; and, for a "KIT" UOM kit
                // only, a fresh lookup priced as a new line.
                foreach (var component in kit.Components)
                {
                    var componentItem = Utility.saleItemCollection.Where(a => a.itemNo == component.ItemNo && (a.location == component.LocationCode || string.IsNullOrWhiteSpace(component.LocationCode))
                                    && a.uom == component.UoM && !a.isKitting).FirstOrDefault();

                    if (componentItem == null)//if item not found search in whole item list
                        componentItem = Utility.saleItemCollection.Where(a => a.itemNo == component.ItemNo).FirstOrDefault();

                    if (componentItem == null)//if item cannot be found search kit in whole item list
                        componentItem = Utility.kittingItemCollection.Where(a => a.ItemNo == component.ItemNo && (!a.GenPrintKit)).FirstOrDefault();

                    if (componentItem == null && kit.UOM.Equals("KIT"))// 不能糅合BOM成hp881; 带入kit code false, bom true; 当kit剩余数量为0，无法自动创建kit per bom
                    {
                        var itemAndUomAndCanAccess1 = await Utility.GetItemCodeFromBarcode(component.ItemNo);

                        var componentReadItem = Utility.searchedItemCollection.Where(x => x.itemNo == itemAndUomAndCanAccess1.Item1).FirstOrDefault();
                        if (componentReadItem != null)
                        {
                            if (itemAndUomAndCanAccess1.Item3 == false)
                            {
                                CommonFunc.AddSearchedItem(componentReadItem, CommonFunc.SearchedItemType.Description);
                                // A component the user cannot access ends AddItem here, and kit
                                // assembly stops.
                                return;
                            }

                            var itemTemp = new SaleItem(componentReadItem, 1, itemAndUomAndCanAccess1.Item2, 1);
                            await Utility.AddStockInfo(itemTemp);
                            await itemTemp.LoadPrice(Utility.currentType, Utility.selectedCustomer);
                            componentItem = itemTemp;
                        }
                    }

                    if (componentItem == null)
                        componentsFailedToFind.Add(component);
                    else
                        componentCollection.Add(componentItem);
                }

                if (componentsFailedToFind.Count > 0) // some components failed to find return
                {
                    // Missing components are grouped by item number with QtyPerKit summed; for
                    // example, two entries for X with 2 and 3 give (X, 5). Each item is listed as
                    // a KittingComponent result and the header is marked isKittingFailed.
                    var failList = (from a in componentsFailedToFind
                                    group a by a.ItemNo into grp
                                    select new Tuple<string, decimal>(grp.Key, grp.Sum(a => a.QtyPerKit))).ToList();

                    foreach (var componentFail in failList)
                    {
                        var readItemFail = Utility.searchedItemCollection.Where(x => x.itemNo == componentFail.Item1).FirstOrDefault();
                        await Utility.AddStockInfo(readItemFail);
                        CommonFunc.AddSearchedItem(readItemFail, CommonFunc.SearchedItemType.KittingComponent);
                    }


                    tempItem.isKittingFailed = true;
                    return;
                }

                List<KittingItem> remainingQtyInKit = new List<KittingItem>();
                List<KittingItem> remainingQtyinBom = new List<KittingItem>();
                SaleItem kitToBeingEdited = null;

                // When a kit was auto-created earlier, the kit line with positive quantity is
                // reused. Added lines are searched before sale lines.
                if (tempItem.hasAutoCreatedKit) //kit exists when don't have enough qty when processing as bom => swap header to be the kit when editing
                {
                    kitToBeingEdited = Utility.addedItemCollection.Where(a => a.itemNo == tempItem.itemNo && a.isKitting && a.quantity > 0).FirstOrDefault();
                    if (kitToBeingEdited == null)
                        kitToBeingEdited = Utility.saleItemCollection.Where(a => a.itemNo == tempItem.itemNo && a.isKitting && a.quantity > 0).FirstOrDefault();

                }

                // Runs only when the addAsKit setting differs from the kit's GenPrintKit and no
                // kit is being edited. A component fails if its base quantity times QtyPerKit is
                // not a whole multiple of the kit's base quantity times QuantityPerKit; for
                // example, 3 % 2 = 1. The break keeps at most one entry.
                if ((CompanyConfig.addAsKit != kit.GenPrintKit) && kitToBeingEdited == null) // handle mix kit and bom bring in , ie KIT vs BOM
                {
                    foreach (var component in kit.Components)
                    {
                        var readKit = Utility.kittingItemCollection.Where(a => a.ItemNo == component.ItemNo).FirstOrDefault();
                        if ((UtilityFunc.getBaseQtyKitting(readKit, component.UoM) * component.QtyPerKit) % (UtilityFunc.getBaseQtyUOM(readItem, kit.UOM) * kit.QuantityPerKit) > 0)//some components do not have enough qty in kitComponent
                        {
                            remainingQtyInKit.Add(component);
                            break;
                        }
                    }

                    foreach (var component in kit.Components)
                    {
                        var readKit = Utility.saleItemCollection.Where(a => a.itemNo == component.ItemNo && a.isKitting).FirstOrDefault();

                        if (readKit == null)
                            readKit = Utility.kittingItemCollection.Where(a => a.ItemNo == component.ItemNo && !a.GenPrintKit).FirstOrDefault();

                        // For a component that fails the same divisibility test, stock is compared
                        // with what one more kit would need. Example: base 1, stock 4, factors 1,
                        // header quantity 4 gives 4 < 5, so the component is recorded.
                        if (readKit != null && ((UtilityFunc.getBaseQtyItem(readKit, component.UoM) * (readKit.GenPrintKit ? 1 : component.QtyPerKit)) % (UtilityFunc.getBaseQtyUOM(readItem, kit.UOM) * kit.QuantityPerKit) > 0))
                        {
                            // may not have enough qty per bom
                            var currentlyInStock = UtilityFunc.getBaseQtyItem(readKit, component.UoM) * readKit.quantity * (readKit.GenPrintKit ? component.QtyPerKit : 1);
                            var qtyWillBeOrdered = UtilityFunc.getBaseQtyItem(tempItem, tempItem.uom) * (tempItem.GenPrintKit ? component.QtyPerKit : 1) * (tempItem.quantity + 1); // kitting item shouldnt have more than 1 qty

                            if (currentlyInStock < qtyWillBeOrdered)
                                remainingQtyinBom.Add(component);
                        }
                    }
                }

                // One Guid per call ties the header and its components into a single group.
                Guid? kittingGroup = Guid.NewGuid();

                //bundle kit in group for easier manipulation
                var kitPlusComponents = new List<SaleItem>();
                kitPlusComponents.Add(tempItem);

                foreach (var componentCollectionItem in componentCollection)
                {
                    componentCollectionItem.isNew = tempItem.isNew;
                    kitPlusComponents.Add(componentCollectionItem);
                }

                List<SaleItem> splittedKitPlusComponents = null;

                // SplitInBom is only asked for a split when a component failed the kit
                // divisibility test.
                if (remainingQtyInKit.Count > 0) //propose split
                    splittedKitPlusComponents = await Utility.SplitInBom(kitPlusComponents, kitToBeingEdited, remainingQtyinBom);

                // Components are attached when no split is needed or the split returned items. If
                // the split returned null or nothing, no components are attached.
                if (remainingQtyInKit.Count == 0 || (splittedKitPlusComponents?.Any() ?? false))
                {
                    if (kitToBeingEdited != null)
                    {
                        //replace components in kit with components in bom
                        if (!Utility.addedItemCollection.Contains(kitToBeingEdited))
                            Utility.addedItemCollection.Add(kitToBeingEdited);
                        tempItem = kitToBeingEdited;
                    }

                    // The assignment both stores and tests hasAutoCreatedKit. The first split item
                    // becomes the header, and clearing remainingQtyInKit means the addAsKit step
                    // below deducts nothing.
                    if ((tempItem.hasAutoCreatedKit = splittedKitPlusComponents?.Any() ?? false))
                    {
                        remainingQtyInKit.Clear();
                        //splittedKitPlusComponents the front shoule be tempItem
                        tempItem = splittedKitPlusComponents[0];
                        tempItem.AddComponents(splittedKitPlusComponents, true, kittingGroup);
                    }
                    else
                        tempItem.AddComponents(kitPlusComponents, false, kittingGroup);
                }

                if (CompanyConfig.addAsKit)
                {
                    // The header quantity drops by the number of remaining components, which is 0
                    // or 1. If it reaches zero or less, it is reset to 1 and the item is only
                    // listed as a Barcode result.
                    tempItem.quantity -= remainingQtyInKit.Count;
                    if (tempItem.quantity <= 0)
                    {
                        tempItem.quantity = 1;
                        CommonFunc.AddSearchedItem(readItem, CommonFunc.SearchedItemType.Barcode);
                        return;
                    }

                    // A zero-quantity BOM template copies readItem, the kit number, the promotion
                    // and the group. Each remaining component gets a clone with its own item and
                    // UOM, priced and appended to the header's components.
                    SaleItem tempItemAsBom = readItem.ConvertObject<SaleItem>();
                    tempItemAsBom.uom = readItem.uom;
                    tempItemAsBom.quantity = 0;
                    tempItemAsBom.isBomComponent = true;
                    tempItemAsBom.KittingNo = kit.KittingNo;
                    tempItemAsBom.UsedPromotion = readItem.UsedPromotion;
                    tempItemAsBom.kittingGroup = kittingGroup;

                    foreach (var item in remainingQtyInKit)
                    {
                        SaleItem tempItemAsBomComponent = tempItemAsBom.Clone<SaleItem>();
                        tempItemAsBomComponent.uom = item.UoM;
                        tempItemAsBomComponent.itemNo = item.ItemNo;
                        tempItemAsBomComponent.isNew = tempItem.isNew;

                        await Utility.AddStockInfo(tempItemAsBomComponent);
                        await tempItemAsBomComponent.LoadPrice(Utility.currentType, Utility.selectedCustomer);
                        tempItem.components.Add(tempItemAsBomComponent);
                    }
                }

                // The final header, which may be the reused or split kit, is highlighted and
                // recorded in the read and searched lists.
                CommonFunc.AnimateThickFrame(tempItem.ItemNumber);
                Sale.hasEdit = true;

                await CommonFunc.AddReadItem(tempItem);
                await CommonFunc.AddSearchedItem(tempItem);
                Utility.toLockIndex = null;
            }
        }
    }
}
