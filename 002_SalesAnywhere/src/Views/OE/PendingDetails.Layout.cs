/*
 * Builds the pending-document details page in code: header labels, an item list, a three-column
 * totals grid and three action buttons. Each control is kept in a field, and these stay null until
 * the constructor runs InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Net.NetworkInformation;
using Rg.Plugins.Popup.Services;
using MonkeyCache.FileStore;

namespace SalesAnywhere.Views.OE
{
    public partial class PendingDetails : ContentPage
    {
        private Label OriginDocNo;
        private Label CustomerName;
        private Label DocNumber;
        private Label CustomerCurrency;
        private ListView Pendingdetail;
        private BoxView boxLine;
        private Label Total_Qty;
        private Label EstimateSubTotalBeforeDisc;
        private Label Sub_TotalBeforeDisc;
        private CheckBox DiscIncludedMiscCheckBox;
        private StackLayout EstimateDiscStack;
        private Label Doc_Disc_Per_Estimate;
        private Label Doc_Disc_Amt_Estimate;
        private Label Doc_Disc_Per;
        private Label Doc_Disc_Amt;
        private Label EstimateSubTotal;
        private Label Sub_Total;
        private Label EstimateTax;
        private Label Tax;
        private Label EstimateTotal;
        private Label Total;
        private Button Btn_post;
        private Button Btn_payment;
        private Button Btn_delete;

        public PendingDetails()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Calls the translate markup extension directly with a null service provider and casts the
        /// result to a string.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Captions in rows 0 and 2 span columns 0 to 1 through Add(view, left, right, top,
        /// bottom). Estimate values take column 1 and final values take column 2.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "sssss";

            double mediumSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            Thickness rowMargin = new Thickness(0, -6, 0, 0);

            OriginDocNo = new Label
            {
                FontSize = mediumSize,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Green
            };

            CustomerName = new Label
            {
                FontSize = mediumSize,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Green
            };

            DocNumber = new Label
            {
                FontSize = mediumSize,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Green
            };

            CustomerCurrency = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                TextColor = Color.Green
            };

            var docNumberStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { DocNumber, CustomerCurrency }
            };

            Pendingdetail = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(CreatePendingItemCell)
            };

            boxLine = new BoxView
            {
                HeightRequest = 1,
                Color = Color.Gray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, -4, 0, 2)
            };

            var totalsGrid = new Grid
            {
                Padding = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            // Row 0: total quantity
            totalsGrid.Children.Add(new Label { Text = Translate("lbl_totalQty") }, 0, 2, 0, 1);
            Total_Qty = new Label { HorizontalTextAlignment = TextAlignment.End };
            totalsGrid.Children.Add(Total_Qty, 2, 0);

            // Row 1: subtotal before discount
            totalsGrid.Children.Add(new Label { Text = Translate("lbl_subTotal"), Margin = rowMargin }, 0, 1);
            EstimateSubTotalBeforeDisc = new Label { HorizontalTextAlignment = TextAlignment.End, Margin = rowMargin };
            totalsGrid.Children.Add(EstimateSubTotalBeforeDisc, 1, 1);
            Sub_TotalBeforeDisc = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End, Margin = rowMargin };
            totalsGrid.Children.Add(Sub_TotalBeforeDisc, 2, 1);

            // Row 2: discount includes misc charges
            totalsGrid.Children.Add(new Label { Text = Translate("lbl_DiscIncludedMisc"), Margin = rowMargin }, 0, 2, 2, 3);
            DiscIncludedMiscCheckBox = new CheckBox
            {
                Scale = Device.RuntimePlatform == Device.iOS ? 0.7 : 0.8,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Color = Color.FromHex("#5681BA"),
                IsEnabled = false,
                Margin = rowMargin
            };
            totalsGrid.Children.Add(DiscIncludedMiscCheckBox, 2, 2);

            // Row 3: discount
            totalsGrid.Children.Add(new Label { Text = Translate("lbl_discount_without_percentage"), Margin = rowMargin, VerticalOptions = LayoutOptions.Center }, 0, 3);

            Doc_Disc_Per_Estimate = new Label { HorizontalTextAlignment = TextAlignment.End };
            Doc_Disc_Amt_Estimate = new Label { HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
            EstimateDiscStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = rowMargin,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 1,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Children =
                        {
                            Doc_Disc_Per_Estimate,
                            new Label { Text = "%", VerticalTextAlignment = TextAlignment.Center }
                        }
                    },
                    Doc_Disc_Amt_Estimate
                }
            };
            totalsGrid.Children.Add(EstimateDiscStack, 1, 3);

            Doc_Disc_Per = new Label { HorizontalTextAlignment = TextAlignment.End };
            Doc_Disc_Amt = new Label { HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
            var discStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = rowMargin,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 1,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Children =
                        {
                            Doc_Disc_Per,
                            new Label { Text = "%  ", VerticalTextAlignment = TextAlignment.Center }
                        }
                    },
                    Doc_Disc_Amt
                }
            };
            totalsGrid.Children.Add(discStack, 2, 3);

            // Row 4: net amount
            totalsGrid.Children.Add(new Label { Text = Translate("lbl_NetAmount"), Margin = rowMargin }, 0, 4);
            EstimateSubTotal = new Label { HorizontalTextAlignment = TextAlignment.End, Margin = rowMargin };
            totalsGrid.Children.Add(EstimateSubTotal, 1, 4);
            Sub_Total = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End, Margin = rowMargin };
            totalsGrid.Children.Add(Sub_Total, 2, 4);

            // Row 5: tax
            totalsGrid.Children.Add(new Label { Text = Translate("lbl_tax"), Margin = rowMargin }, 0, 5);
            EstimateTax = new Label { HorizontalTextAlignment = TextAlignment.End, Margin = rowMargin };
            totalsGrid.Children.Add(EstimateTax, 1, 5);
            Tax = new Label { HorizontalTextAlignment = TextAlignment.End, Margin = rowMargin };
            totalsGrid.Children.Add(Tax, 2, 5);

            // Row 6: total
            totalsGrid.Children.Add(new Label { Text = Translate("lbl_total"), Margin = rowMargin }, 0, 6);
            EstimateTotal = new Label { HorizontalTextAlignment = TextAlignment.End, Margin = rowMargin };
            totalsGrid.Children.Add(EstimateTotal, 1, 6);
            Total = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End, Margin = rowMargin };
            totalsGrid.Children.Add(Total, 2, 6);

            var totalsStack = new StackLayout { Children = { totalsGrid } };

            var buttonsGrid = new Grid
            {
                HeightRequest = 100,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            Btn_post = new Button
            {
                Text = Translate("btn_post"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonsGrid.Children.Add(Btn_post, 0, 0);

            Btn_payment = new Button
            {
                Text = Translate("btn_payment"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonsGrid.Children.Add(Btn_payment, 1, 0);

            Btn_delete = new Button
            {
                Text = Translate("mi_delete"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonsGrid.Children.Add(Btn_delete, 2, 0);

            var buttonsStack = new StackLayout { Children = { buttonsGrid } };

            Content = new StackLayout
            {
                Padding = new Thickness(6),
                Children =
                {
                    OriginDocNo,
                    CustomerName,
                    docNumberStack,
                    Pendingdetail,
                    boxLine,
                    totalsStack,
                    buttonsStack
                }
            };
        }
    }
}
