namespace Nop.Plugin.Payments.LandeRel
{
    /// <summary>
    /// Represents RayanPay helper
    /// </summary>
    public static class RayanPayHelper
    {
        /// <summary>
        /// Gets the partner code sent with a cart ("bn")
        /// </summary>
        public static string NopCommercePartnerCode => "LandeRel";

        /// <summary>
        /// Gets the name of the order attribute that holds the order total sent to RayanPay
        /// </summary>
        public static string OrderTotalSentToRayanPay => "OrderTotalSentToRayanPay";
    }
}
