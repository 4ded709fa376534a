using Nop.Core.Configuration;

namespace Nop.Plugin.Payments.LandeRel
{
    /// <summary>
    /// Represents settings of the RayanPay payment plugin
    /// </summary>
    public class RayanPayPaymentSettings : ISettings
    {
        /// <summary>
        /// Gets or sets RayanPay ClientID
        /// </summary>
        public string ClientID { get; set; }

        /// <summary>
        /// Gets or sets RayanPay UserName
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets RayanPay Password
        /// </summary>
        public string UserPassword { get; set; }

        /// <summary>
        /// Gets or sets RayanPay scode
        /// </summary>
        public string SystemCode { get; set; }

        /// <summary>
        /// Gets or sets RayanPay acode
        /// </summary>
        public string ActivationCode { get; set; }


        /// <summary>
        /// Gets or sets RayanPay bool toman or currency
        /// </summary>
        public bool Toman { get; set; }

        /// <summary>
        /// Gets or sets RayanPay https
        /// </summary>
        public bool Https { get; set; }

        /// <summary>
        /// Gets or sets a value indicating RayanPay business email 
        /// </summary>
        public string BusinessEmail { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the additional fee is a percentage of the order total
        /// </summary>
        public bool AdditionalFeePercentage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating additional fee
        /// </summary>
        public decimal AdditionalFee { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether bypass order details page (without paying)
        /// </summary>
        public bool ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage { get; set; }

        /// <summary>
        /// Gets or sets the RayanPay gateway address (scheme and host)
        /// </summary>
        public string ApiUrl { get; set; }
    }
}
