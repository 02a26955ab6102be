/*
 * Holds two string properties, AcctSetID and AcctSetCcy, with no behavior.
 */
namespace SalesAnywhere.Model.Class
{
    public class AcctSet
    {
        public string AcctSetID { get; set; }
        public string AcctSetCcy { get; set; }
    }
}
