/*
 * A StackLayout view whose constructor only builds its content through InitializeComponent, with
 * XAML compilation skipped.
 */
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class PosDocumentInquiry : StackLayout
    {
        public PosDocumentInquiry()
        {
            InitializeComponent();            
        }
    }
}
