/*
 * Builds a four-tab overdue picker in which each tab is an Overdue page created with its own
 * number from 1 to 4 and keeps its own tempSelectList of chosen DunningInfo items. When the
 * toolbar item is clicked, the selections from all four tabs are merged into the shared
 * Utility.SelectedDunningCollection, skipping invoice numbers already there, and then the page is
 * popped. The orderSelectedIndex property reports changes to the selected tab index.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System;
using System.Linq;
using System.Security.Cryptography;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    /// <summary>
    /// OverdueTabbedPage class : 연체 화면에서 사용하는 탭 페이지
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverdueTabbedPage : TabbedPage
    {
        /// <summary>
        /// Backing field for orderSelectedIndex, which starts at 0.
        /// </summary>
        private int blm = 0;  // 선택된 탭 index
        Overdue tab1;
        Overdue tab2;
        Overdue tab3;
        Overdue tab4;
        /// <summary>
        /// OverdueTabbedPage 생성자
        /// </summary>
        public OverdueTabbedPage()
        {
            InitializeComponent();

            tab1 = new Overdue(1)
            {

            };
            tab2 = new Overdue(2)
            {

            };
            tab3 = new Overdue(3)
            {
            };
            tab4 = new Overdue(4)
            {
            };

            // Tabs appear in the order they are added, so tab1 sits at index 0 and tab4 at index
            // 3.
            Children.Add(tab1);
            Children.Add(tab2);
            Children.Add(tab3);
            Children.Add(tab4);
        }
        /// <summary>
        /// OverdueTabbedPage class 참조 주소 : 콜백 함수
        /// 확인 버튼 클릭시 각 탭에서 선택된 연체 항목을 유틸리티의 연체 리스트에 추가 후 화면을 클로즈한다.
        /// </summary>
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            foreach(DunningInfo info in tab1.tempSelectList)
            {
                // An item is added only when no entry with the same invoiceNo exists. The
                // collection is checked again after each add, so repeats within one tab or across
                // tabs are skipped too.
                if (Utility.SelectedDunningCollection.Where(x => x.invoiceNo.Equals(info.invoiceNo)).Count() == 0)
                    Utility.SelectedDunningCollection.Add(new DunningInfo(info));
            }

            foreach (DunningInfo info in tab2.tempSelectList)
            {
                if (Utility.SelectedDunningCollection.Where(x => x.invoiceNo.Equals(info.invoiceNo)).Count() == 0)
                    Utility.SelectedDunningCollection.Add(new DunningInfo(info));
            }

            foreach (DunningInfo info in tab3.tempSelectList)
            {
                if (Utility.SelectedDunningCollection.Where(x => x.invoiceNo.Equals(info.invoiceNo)).Count() == 0)
                    Utility.SelectedDunningCollection.Add(new DunningInfo(info));
            }

            foreach (DunningInfo info in tab4.tempSelectList)
            {
                if (Utility.SelectedDunningCollection.Where(x => x.invoiceNo.Equals(info.invoiceNo)).Count() == 0)
                    Utility.SelectedDunningCollection.Add(new DunningInfo(info));
            }

            // The page is popped only after all four tabs have been merged.
            await Navigation.PopAsync();
        }
        /// <summary>
        /// OverdueTabbedPage class 참조 속성 : 선택된 탭 인덱스
        /// </summary>
        public int orderSelectedIndex
        {
            get { return blm; }
            set
            {
                // Returning early on an unchanged value means a binding that writes back the same
                // index raises no extra PropertyChanged event.
                if (blm == value)
                    return;

                blm = value;
                OnPropertyChanged("orderSelectedIndex");
            }
        }
    }
}
