/*
 * Names a payment gateway and carries two data strings for it, set one by one or together through
 * the three-argument constructor.
 */
namespace SalesAnywhere.Model.Class
{
    public class PaymentGatewayInfo
    {
        public string PaymentGateway { get; set; }
        public string Data01 { get; set; }
        public string Data02 { get; set; }

        public PaymentGatewayInfo()
        { }

        public PaymentGatewayInfo(string paymentGateway, string data01, string data02)
        {
            PaymentGateway = paymentGateway;
            Data01 = data01;
            Data02 = data02;
        }
    }
}
