/*
 * Builds a tabbed page titled with the selected item's number, then removes the tabs that do not
 * apply. The first constructor decides from the item's kitting, lot and serial flags, the sale
 * stage values in Utility and Sale, and WS settings. The second takes a starting tab and an item
 * type code instead. Tabs are removed from the highest index down, so the indices still to be used
 * keep pointing at their intended pages. A page-change handler refreshes the kit component tab
 * whenever it becomes current.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Lot_Serial_TabbedPage : TabbedPage
    {
        /// <summary>
        /// Static, so one value is shared by every instance; both constructors reset it to false.
        /// </summary>
        public static bool QuantityChecked;

        public KittingItem kittingItem;
        public bool isEdit = false;

        public Lot_Serial_TabbedPage(bool Edit = false, bool CustomerOnHoldOrExceedCRLimitOrDocOnHold = false)
        {
            InitializeComponent();

            QuantityChecked = false;
            isEdit = Edit;

            Title = Utility.temp_selectedItem.itemNo;


            // Two quotation flags are used: this one covers a new document (currentDocType -1),
            // the later one an edited quotation.
            bool isQuotaion = Utility.nextPostDocType == Utility.SALE_STAGE_QUOTATION && Sale.currentDocType == -1;
            bool isOrder = Utility.nextPostDocType == Utility.SALE_STAGE_ORDER && Sale.currentDocType == -1;
            bool isInquiryToOrder = Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER;
            bool isQuotation = Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Sale.isEdit;
            bool isOrderEdit = Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit;

            if (!Utility.temp_selectedItem.IsKittingItem)
            {
                // Index 3 is removed before 2 and 1, so the lower indices used below are not
                // shifted.
                Children.Remove(Children[3]);
            }
            if (!Utility.temp_selectedItem.hasLot)
            {
                Children.Remove(Children[2]);

            }
            else
            {
                if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                {
                    // Because && binds tighter than ||, a quotation always removes the tab, while
                    // the order cases remove it only when WS.LALCQTYORD is false or the on-hold
                    // argument is true.
                    if (isQuotaion || isQuotation || (isOrder || isInquiryToOrder || isOrderEdit) && (!WS.LALCQTYORD || CustomerOnHoldOrExceedCRLimitOrDocOnHold))
                    {
                       
                        Children.Remove(Children[2]);
                    }
                }
                else
                {
                    if (isQuotaion || isQuotation || isOrder || isInquiryToOrder || isOrderEdit)
                    {
                        Children.Remove(Children[2]);
                    }
                }
            }

            if (!Utility.temp_selectedItem.hasSerial)
            {
                Children.Remove(Children[1]);
            }
            else
            {
                if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                {
                    // Same rule as the lot tab, but gated on WS.SALCQTYORD.
                    if (isQuotaion || isQuotation || (isOrder || isInquiryToOrder || isOrderEdit) && (!WS.SALCQTYORD || CustomerOnHoldOrExceedCRLimitOrDocOnHold))
                    {
                       
                        Children.Remove(Children[1]);

                    }
                }
                else
                {
                    if (isQuotaion || isQuotation || isOrder || isInquiryToOrder || isOrderEdit)
                    {
                        Children.Remove(Children[1]);

                    }
                }
            }

            this.CurrentPageChanged += PagesChanged;


        }

        public Lot_Serial_TabbedPage(int pageIndex, int itemType)
        {
            InitializeComponent();
            // The current page is chosen before any tab is removed, so pageIndex counts against
            // the full tab list.
            CurrentPage = Children[pageIndex];

            QuantityChecked = false;

            Title = Utility.temp_selectedItem.itemNo;

            // Values other than the four cases remove nothing; for example, 2 removes index 3 and
            // then index 1.
            switch (itemType)
            {
                case -1:

                    Children.Remove(Children[3]);

                    break;
                case 1:

                    Children.Remove(Children[3]);
                    Children.Remove(Children[2]);

                    break;

                case 2:

                    Children.Remove(Children[3]);
                    Children.Remove(Children[1]);

                    break;
                case 3:
                    Children.Remove(Children[2]);
                    Children.Remove(Children[1]);
                    break;
            }

        }


        private async void PagesChanged(object sender, System.EventArgs args)
        {
            // The tab is matched by its title, so the cast depends on the tab with that title
            // being a KitComponentPage.
            if (CurrentPage.Title == "Kit Component")
                await ((SalesAnywhere.Views.OE.KitComponentPage)CurrentPage).UpdateView();
        }

    }
}
