/*
 * A Xamarin.Forms tabbed page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE {
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingPage : TabbedPage {
        
        public const int Quotation = 0;
        
        public const int Order = 1;
        
        private System.Type targetPageType;
        
        private int toGo = -1;
        
        public PendingPage() {
            // Loads the XAML-declared tabs; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
