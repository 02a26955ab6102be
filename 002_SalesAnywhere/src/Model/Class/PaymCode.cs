/*
 * Pairs a payment code with its type; the class constants give the type values "1" to "4" for
 * cash, check, credit card and other.
 */
namespace SalesAnywhere.Model.Class
{
    public class PaymCode
    {
        public string paymCode { get; set; }
        public string paymType { get; set; }

        //pamy type
        public const string Cash = "1";
        public const string Check = "2";
        public const string CreditCard = "3";
        public const string Other = "4";

        public PaymCode(PaymCode paymentCode)
        {
            paymCode = paymentCode.paymCode;
            paymType = paymentCode.paymType;
        }
        
        public PaymCode()
        { }
    }
}
