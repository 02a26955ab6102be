/*
 * Holds a shipping method's code and name, plus a display text built once in the constructor as
 * the name followed by the code in brackets; later changes to either do not rebuild it.
 */
namespace SalesAnywhere.Model.Class
{
    public class ShipVia
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string DisplayNameCode { get; set; }

        public ShipVia(string code, string name)
        {
            Code = code;
            Name = name;
            DisplayNameCode = Name + " ("+ Code +")";
        }
    }
}
