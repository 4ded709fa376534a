/*
 * Maps the public URLs for the PaymentRayanPay controller's CallBack, CancelOrder, Pay and Error
 * actions.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Nop.Web.Framework.Mvc.Routing;

namespace Nop.Plugin.Payments.LandeRel
{
    public class RouteProvider : IRouteProvider
    {
        public void RegisterRoutes(IRouteBuilder routeBuilder)
        {
            // CallBack has no id segment, so its OrderId must arrive in the query string or form.
            routeBuilder.MapRoute("Plugin.Payments.RayanPay.CallBack",
                 "Plugins/PaymentRayanPay/CallBack/",
                 new { controller = "PaymentRayanPay", action = "CallBack" });
            routeBuilder.MapRoute("Plugin.Payments.RayanPay.CancelOrder",
                 "Plugins/PaymentRayanPay/CancelOrder",
                 new { controller = "PaymentRayanPay", action = "CancelOrder" });
            routeBuilder.MapRoute("Plugin.Payments.RayanPay.Pay",
                 "Plugins/PaymentRayanPay/Pay/{id?}",
                 new { controller = "PaymentRayanPay", action = "Pay" });
            // The optional id binds to Error(int? id), so /Error/42 passes 42 and /Error/ passes
            // null.
            routeBuilder.MapRoute("Plugin.Payments.RayanPay.Error",
    "Plugins/PaymentRayanPay/Error/{id?}",
    new { controller = "PaymentRayanPay", action = "Error" });
        }

        /// <summary>
        /// nopCommerce registers providers in descending priority, so -1 puts these routes after
        /// those of default-priority providers.
        /// </summary>
        public int Priority => -1;
    }

}
