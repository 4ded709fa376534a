/*
 * Renders the checkout payment-info view for this method, with no model and no logic beyond
 * choosing the view path under Payments.LandeRel.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Framework.Components;

namespace Nop.Plugin.Payments.RayanPay.Components
{
    [ViewComponent(Name = "PaymentRayanPay")]
    public class PaymentRayanPayViewComponent : NopViewComponent
    {
        public IViewComponentResult Invoke()
        {
            return View("~/Plugins/Payments.LandeRel/Views/PaymentInfo.cshtml");
        }
    }
}
