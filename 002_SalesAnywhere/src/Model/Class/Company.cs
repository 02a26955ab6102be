/*
 * Pairs a company ID with a company name, both set by the constructor and still writable later.
 */
namespace SalesAnywhere.Model.Class
{
    public class Company
    {
        public string CompanyID { get; set; }

        public string CompanyName { get; set; }

        public Company(string companyID, string companyName)
        {
            CompanyID = companyID;
            CompanyName = companyName;
        }

    }
}
