/*
 * Loads the AddCustomer page's XAML at runtime, stores each named control in a field, and builds
 * the row template for the sales-person lists. __InitComponentRuntime has to run before any of
 * these fields are read, because this code sets them nowhere else. The layout holds two parallel
 * control sets: one under forTablet, and one under forPhone whose names end in _Phone.
 * SalesPersonItemTemplate gives each list row a three-column grid bound to SalesPersonID, Name and
 * PercentageFmt on the row's item.
 */
using Newtonsoft.Json;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Object;
using Stripe;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    public partial class AddCustomer : ContentPage
    {
        /// <summary>
        /// Static, so one value is shared by every AddCustomer instance rather than kept per page.
        /// </summary>
        public static string errMsg = "";

        #region "Initialize Compoment Runtime"
        private void __InitComponentRuntime()
        {
            // Parses the XAML tied to this type and builds the visual tree, which registers the
            // element names; every FindByName call below depends on this running first.
            this.LoadFromXaml(typeof(AddCustomer));
            // Each lookup casts to the given control type, so the generic argument has to match
            // the element type declared in the XAML for that name.
            forTablet = this.FindByName<StackLayout>("forTablet");
            Customer_No = this.FindByName<Entry>("Customer_No");
            SearchButton = this.FindByName<CustButton>("SearchButton");
            Name = this.FindByName<Entry>("Name");
            Address1 = this.FindByName<Entry>("Address1");
            Address2 = this.FindByName<Entry>("Address2");
            Address3 = this.FindByName<Entry>("Address3");
            Address4 = this.FindByName<Entry>("Address4");
            City = this.FindByName<Entry>("City");
            Country = this.FindByName<Entry>("Country");
            State = this.FindByName<Entry>("State");
            Postal = this.FindByName<Entry>("Postal");
            Contact = this.FindByName<Entry>("Contact");
            // Telephone_Fmt is held as a container separate from the Telephone1 to Telephone3
            // entries and the single Telephone entry after them.
            Telephone_Fmt = this.FindByName<StackLayout>("Telephone_Fmt");
            Telephone1 = this.FindByName<Entry>("Telephone1");
            Telephone2 = this.FindByName<Entry>("Telephone2");
            Telephone3 = this.FindByName<Entry>("Telephone3");
            Telephone = this.FindByName<Entry>("Telephone");
            GroupCodePicker = this.FindByName<MyPicker>("GroupCodePicker");
            Email = this.FindByName<Entry>("Email");
            AcctTypePicker = this.FindByName<MyPicker>("AcctTypePicker");
            AcctSetCodePicker = this.FindByName<MyPicker>("AcctSetCodePicker");
            TermsCodePicker = this.FindByName<MyPicker>("TermsCodePicker");
            BillCyclePicker = this.FindByName<MyPicker>("BillCyclePicker");
            IntProfilePicker = this.FindByName<MyPicker>("IntProfilePicker");
            TaxGroupCodePicker = this.FindByName<MyPicker>("TaxGroupCodePicker");
            CustTypePicker = this.FindByName<MyPicker>("CustTypePicker");
            PriceListPicker = this.FindByName<MyPicker>("PriceListPicker");
            // The phone layout starts here and repeats the tablet inputs under the same base names
            // with a _Phone suffix, so the same customer data has two sets of fields.
            forPhone = this.FindByName<StackLayout>("forPhone");
            Customer_No_Phone = this.FindByName<Entry>("Customer_No_Phone");
            SearchButton_Phone = this.FindByName<CustButton>("SearchButton_Phone");
            Name_Phone = this.FindByName<Entry>("Name_Phone");
            Address1_Phone = this.FindByName<Entry>("Address1_Phone");
            Address2_Phone = this.FindByName<Entry>("Address2_Phone");
            Address3_Phone = this.FindByName<Entry>("Address3_Phone");
            Address4_Phone = this.FindByName<Entry>("Address4_Phone");
            City_Phone = this.FindByName<Entry>("City_Phone");
            Country_Phone = this.FindByName<Entry>("Country_Phone");
            State_Phone = this.FindByName<Entry>("State_Phone");
            Postal_Phone = this.FindByName<Entry>("Postal_Phone");
            Contact_Phone = this.FindByName<Entry>("Contact_Phone");
            Telephone_Phone_Fmt = this.FindByName<StackLayout>("Telephone_Phone_Fmt");
            Telephone1_Phone = this.FindByName<Entry>("Telephone1_Phone");
            Telephone2_Phone = this.FindByName<Entry>("Telephone2_Phone");
            Telephone3_Phone = this.FindByName<Entry>("Telephone3_Phone");
            Telephone_Phone = this.FindByName<Entry>("Telephone_Phone");
            Email_Phone = this.FindByName<Entry>("Email_Phone");
            GroupCodePicker_Phone = this.FindByName<MyPicker>("GroupCodePicker_Phone");
            AcctTypePicker_Phone = this.FindByName<MyPicker>("AcctTypePicker_Phone");
            AcctSetCodePicker_Phone = this.FindByName<MyPicker>("AcctSetCodePicker_Phone");
            TermsCodePicker_Phone = this.FindByName<MyPicker>("TermsCodePicker_Phone");
            BillCyclePicker_Phone = this.FindByName<MyPicker>("BillCyclePicker_Phone");
            IntProfilePicker_Phone = this.FindByName<MyPicker>("IntProfilePicker_Phone");
            TaxGroupCodePicker_Phone = this.FindByName<MyPicker>("TaxGroupCodePicker_Phone");
            CustTypePicker_Phone = this.FindByName<MyPicker>("CustTypePicker_Phone");
            PriceListPicker_Phone = this.FindByName<MyPicker>("PriceListPicker_Phone");
            // Bottom sections follow, tablet first and then phone, each holding a sales-person
            // list with its add/modify button and a customer-group list.
            tablet_bottom = this.FindByName<StackLayout>("tablet_bottom");
            btn_AddModifySalesPerson = this.FindByName<Button>("btn_AddModifySalesPerson");
            SalesPersonListView = this.FindByName<ListView>("SalesPersonListView");
            tablet_bottom1 = this.FindByName<StackLayout>("tablet_bottom1");
            SalesAnywhere_CustomerGroup = this.FindByName<ListView>("SalesAnywhere_CustomerGroup");
            phone_bottom = this.FindByName<StackLayout>("phone_bottom");
            phone_bottom2 = this.FindByName<StackLayout>("phone_bottom2");
            btn_AddModifySalesPerson_Phone = this.FindByName<Button>("btn_AddModifySalesPerson_Phone");
            SalesPersonListView_Phone = this.FindByName<ListView>("SalesPersonListView_Phone");
            phone_bottom1 = this.FindByName<StackLayout>("phone_bottom1");
            SalesAnywhere_CustomerGroup_Phone = this.FindByName<ListView>("SalesAnywhere_CustomerGroup_Phone");
            // The save button is looked up once, with no phone counterpart, unlike the controls
            // above.
            SaveButton = this.FindByName<Button>("SaveButton");
        }
        #endregion

        // Row layout for an assigned sales person: id, name and percentage
        private DataTemplate SalesPersonItemTemplate()
        {
            // The factory lambda runs each time the list creates a cell, so every row gets its own
            // grid and labels instead of sharing one set of views.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 3,
                    Padding = new Thickness(3)
                };
                // Star widths 2.5 : 5 : 2.5 split the free width 25% / 50% / 25%; for a 400-wide
                // row, padding 3 per side leaves 394, two 3-unit column gaps leave 388, giving 97,
                // 194 and 97.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });
                // A single Auto row lets the row height follow the tallest of the three labels.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var idLabel = new Label
                {
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The path is resolved against each row item's binding context, so the item type
                // must expose SalesPersonID for this column to show anything.
                idLabel.SetBinding(Label.TextProperty, "SalesPersonID");
                Grid.SetColumn(idLabel, 0);
                grid.Children.Add(idLabel);

                // LineHeight is a multiplier of the font's normal line height, so 0.6 packs
                // wrapped lines of a long name closer together in the narrow column.
                var nameLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    LineHeight = 0.6
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                Grid.SetColumn(nameLabel, 1);
                grid.Children.Add(nameLabel);

                var percentageLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    LineHeight = 0.6
                };
                // With no StringFormat on this binding, the label shows PercentageFmt exactly as
                // the item supplies it.
                percentageLabel.SetBinding(Label.TextProperty, "PercentageFmt");
                Grid.SetColumn(percentageLabel, 2);
                grid.Children.Add(percentageLabel);

                // A ListView template has to produce a Cell, so the grid is wrapped in a ViewCell.
                return new ViewCell { View = grid };
            });
        }
    }
}
