/*
 * Form model for the admin settings page, filled and read by the controller's Configure actions.
 * Each setting has a matching _OverrideForStore flag telling whether the active store scope keeps
 * its own value. ActiveStoreScopeConfiguration carries that scope to the view, and labels come
 * from localization keys through NopResourceDisplayName.
 */
using Nop.Web.Framework.Mvc.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace Nop.Plugin.Payments.LandeRel.Models
{
    public class ConfigurationModel : BaseNopModel
    {
        /// <summary>
        /// Neither Configure action fills or saves OrderId or its flag.
        /// </summary>
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.OrderId")]
        public int OrderId { get; set; }
        public bool OrderId_OverrideForStore { get; set; }
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.ClientID")]
        public string ClientID { get; set; }
        public bool ClientID_OverrideForStore { get; set; }
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.UserName")]
        public string UserName { get; set; }
        public bool UserName_OverrideForStore { get; set; }
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.UserPassword")]
        public string UserPassword { get; set; }
        public bool UserPassword_OverrideForStore { get; set; }
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.ActivationCode")]
        public string ActivationCode { get; set; }
        public bool ActivationCode_OverrideForStore { get; set; }
        /// <summary>
        /// The GET action shows the stored SystemCode, but the POST action stores an empty string
        /// whatever is submitted here.
        /// </summary>
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.SystemCode")]
        public string SystemCode { get; set; }
        public bool SystemCode_OverrideForStore { get; set; }
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.Toman")]
        public bool Toman { get; set; }
        public bool Toman_OverrideForStore { get; set; }
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.Https")]
        public bool Https { get; set; }
        public bool Https_OverrideForStore { get; set; }
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.BusinessEmail")]
        public string BusinessEmail { get; set; }
        public bool BusinessEmail_OverrideForStore { get; set; }
        /// <summary>
        /// 0 stands for all stores. The controller reads the override flags only when this value is
        /// above 0.
        /// </summary>
        public int ActiveStoreScopeConfiguration { get; set; }
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.AdditionalFee")]
        public decimal AdditionalFee { get; set; }
        public bool AdditionalFee_OverrideForStore { get; set; }
        /// <summary>
        /// This is a bool paired with the AdditionalFee amount, and it is saved as its own
        /// per-store setting.
        /// </summary>
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.AdditionalFeePercentage")]
        public bool AdditionalFeePercentage { get; set; }
        public bool AdditionalFeePercentage_OverrideForStore { get; set; }

        /// <summary>
        /// Another bool setting with its own override flag, copied and saved like the rest.
        /// </summary>
        [NopResourceDisplayName("Plugins.Payments.RayanPay.Fields.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage")]
        public bool ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage { get; set; }
        public bool ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage_OverrideForStore { get; set; }
    }
}
