/*
 * Holds a contact's first, last and display names and one number as plain strings.
 */
namespace SalesAnywhere.Model.Class
{
    public class MobileUserContact
    {
        public string Contact_FirstName { get; set; }
        public string Contact_LastName { get; set; }
        public string Contact_DisplayName { get; set; }
        public string Contact_number { get; set; }
    }
}
