/*
 * Holds two string values and a display string as settable properties.
 */
namespace SalesAnywhere.Views.OE
{
    class DropDownUI
    {
        public string Field1 { get; set; }
        public string Field2 { get; set; }
        public string DisplayResult { get; set; }
    }
}
