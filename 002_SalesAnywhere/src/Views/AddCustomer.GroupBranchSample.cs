/*
 * Builds the starting state of the add-customer page by prefilling a form model and filling two
 * list views from the data store. Each group and branch is copied into a display record, wrapped
 * as a selectable item and handed to its list view. The customer code joins one group's code, one
 * branch's code and an auto number. Everything runs once in the constructor, after
 * InitializeComponent, so the named list views exist when their item sources are set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model;
using SalesAnywhere.Object;
using SkiaSharp;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCustomer : ContentPage
    {
        ObservableCollection<SelectableObject<GroupData>> groupList;
        ObservableCollection<Group> resultGroup;
        ObservableCollection<SelectableObject<BranchData>> branchList;
        Group group;
        Branch branch;
        string countryCode = "+60";
        public AddCustomer()
        {
            InitializeComponent();
            
            // The full group set stays in a field, but only the GroupData records built from it
            // reach the view.
            resultGroup = new ObservableCollection<Group>(DBtestdata.GetInstance().query_group());
            group = DBtestdata.GetInstance().query_group_rand();
            branch = DBtestdata.GetInstance().query_branch_rand();
            // The three parts are joined with no separator, so "G1", "B2" and "001" give
            // "G1B2001".
            BindingContext = new AddCustomer_Object
            {
                CustomerCode = group.groupCode + branch.branchCode + getAutoNumber(),
                CustomerName = "Test User",
                SearchName = "Kecik",
                CountryCode = "Select",
                Telephone = "123",
                Mobile = "123",
                Email = "123",
                SalesPersonID = "123",
                SalesPersonName = "Test User",
                Remarks = "Kecik"

            };
            
            List<GroupData> li = new List<GroupData>();
            foreach (Group item in resultGroup)
            {
                // Code "A" and name "North" give the groupID "A: North". Prefixing "" turns a null
                // name or code into an empty string.
                var temp = new GroupData
                {
                    groupID = item.groupCode + ": " + item.groupName,
                    groupName ="" + item.groupName,
                    groupCode = "" + item.groupCode
                };
                li.Add(temp);
            }
            
            List<BranchData> bran = new List<BranchData>();
            var branches = new List<Branch>(DBtestdata.GetInstance().query_branch());

            foreach (Branch item in branches)
            {
                // The same null-to-empty conversion covers every copied branch field.
                var temp = new BranchData
                {
                    branchID = item.branchCode + ": " + item.branchName,
                    branchName = "" + item.branchName,
                    branchCode = "" + item.branchCode,
                    AddressLine1 = "" + item.addressLine1,
                    AddressLine2 = "" + item.addressLine2,
                    AddressLine3 = "" + item.addressLine3
                };
                bran.Add(temp);
            }


            // Every record gets its own SelectableObject wrapper, and these wrappers are what the
            // views display.
            groupList = new ObservableCollection<SelectableObject<GroupData>>(li.Select(c => new SelectableObject<GroupData>(c)));
            

            branchList = new ObservableCollection<SelectableObject<BranchData>>(bran.Select(c => new SelectableObject<BranchData>(c)));

            // countryListView is given the group list.
            countryListView.ItemsSource = groupList; // add data

            branchListView.ItemsSource = branchList; // add data
        }
    }
}
