/*
 * Plain data shapes. FulFillModel is what CallBack deserializes the parse response into, and its
 * ReferenceId is compared with the order id.
 */
namespace Nop.Plugin.Payments.LandeRel.Models
{
    public class FulFillModel
    {
        public int ReferenceId { get; set; }
        public string HashedBankCardNumber { get; set; }
    }

    public class RequestPaymentModel
    {
        public int paymentId { get; set; }
        public string bankRedirectHtml { get; set; }
    }

    public class RequestTokenModel
    {
        public string Token { get; set; }

        public string ErrDesc { get; set; }
    }
}
