/*
 * Holds a tax group's id and its currency code as plain strings.
 */
namespace SalesAnywhere.Model.Class
{
    public class TaxGroup
    {
        public string TaxGroupID { get; set; }

        public string TaxGroupCcy { get; set; }
    }
}
