/*
 * Holds a contact's name and phone number as plain settable strings.
 */
namespace SalesAnywhere.Model.Class
{
    public class PhoneContact
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
    }
}
