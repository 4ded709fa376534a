// Stand-in for the shop host's Nop.Web.Framework: the controller, model, view component, routing and
// attribute types the plugin uses. Written from the plugin's calls; the shop host itself is not available here.
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Services.Common;
using Nop.Services.Localization;
using Nop.Services.Stores;

namespace Nop.Web.Framework
{
    public static class AreaNames
    {
        public const string Admin = "Admin";
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BasePaymentController : Controller
    {
        protected IActionResult AccessDeniedView() => StatusCode(StatusCodes.Status403Forbidden);

        protected void SuccessNotification(string message) => TempData["SuccessNotification"] = message;
    }

    public static class ControllerExtensions
    {
        /// <summary>The customer's attribute that holds the store chosen for configuration.</summary>
        public const string StoreScopeAttribute = "AdminStoreScope";

        /// <summary>0 (all stores) with one store; with several, the store the current customer chose.</summary>
        public static int GetActiveStoreScopeConfiguration(this Controller controller, IStoreService storeService, IWorkContext workContext)
        {
            var stores = storeService.GetAllStores();
            if (stores.Count < 2)
                return 0;
            var chosen = EngineContext.Resolve<IGenericAttributeService>()
                .GetAttributesForEntity(workContext.CurrentCustomer.Id, "Customer")
                .FirstOrDefault(a => a.Key == StoreScopeAttribute);
            return int.TryParse(chosen?.Value, out var storeId) && stores.Any(s => s.Id == storeId) ? storeId : 0;
        }
    }
}

namespace Nop.Web.Framework.Mvc.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AuthorizeAdminAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AdminAntiForgeryAttribute : Attribute
    {
    }
}

namespace Nop.Web.Framework.Mvc.Models
{
    public class BaseNopModel
    {
    }
}

namespace Nop.Web.Framework.Mvc.ModelBinding
{
    /// <summary>The label is the localized text of the resource key.</summary>
    public class NopResourceDisplayNameAttribute : DisplayNameAttribute
    {
        public NopResourceDisplayNameAttribute(string resourceKey) : base(resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public string ResourceKey { get; }

        public override string DisplayName => EngineContext.Resolve<ILocalizationService>().GetResource(ResourceKey);
    }
}

namespace Nop.Web.Framework.Components
{
    public abstract class NopViewComponent : ViewComponent
    {
    }
}

namespace Nop.Web.Framework.Mvc.Routing
{
    public interface IRouteProvider
    {
        void RegisterRoutes(IRouteBuilder routeBuilder);
        int Priority { get; }
    }
}
