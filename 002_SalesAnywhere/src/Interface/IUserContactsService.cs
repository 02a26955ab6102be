using SalesAnywhere.Model.Class;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SalesAnywhere.Interface
{
    /// <summary>
    /// Results come back as a sequence of PhoneContact, which may be empty.
    /// </summary>
    public interface IUserContactsService
    {
        /// <summary>
        /// gets all contacts from phone 
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<PhoneContact>> GetAllContacts();
    }
}
