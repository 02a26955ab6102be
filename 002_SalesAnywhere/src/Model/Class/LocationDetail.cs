/*
 * Holds one customer location: its integer record key, owning customer and location code, a postal
 * address of up to four lines with city, state, postal code and country, a description, and phone,
 * fax and email for both the site and its contact person, all as plain settable properties with no
 * logic.
 */
using System.Web.Services.Description;

namespace SalesAnywhere.Model.Class
{
    public class LocationDetail
    {
        public int Uniq { get; set; }
        public string customerId { get; set; }
        public string locCode { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string address4 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }
        public string description { get; set; }
        public string telephone { get; set; }
        public string fax { get; set; }
        public string email { get; set; }
        public string contactName { get; set; }
        public string contactPhone { get; set; }
        public string contactFax { get; set; }
        public string contactEmail { get; set; }
    }

   
}
