/*
 * Admin settings, a hosted payment page and return handling for a payment gateway inside
 * nopCommerce. The two Configure actions load and save the plugin settings for the active store
 * scope. Pay renders bank-page HTML that is stored Base64-encoded in the current customer's
 * generic attributes. CallBack reads the token and payment id stored beside that HTML and forwards
 * the request's headers and content to the gateway's parse endpoint. It marks the order paid only
 * when that call returns 200 and echoes the same order id. Failures go to Error, and CancelOrder
 * sends the customer to an order or the home page.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Security;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Nop.Core.Domain.Common;
using Nop.Services.Common;
using System.Net.Http;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Services.Stores;
using Nop.Services.Configuration;
using Nop.Plugin.Payments.LandeRel.Models;
using Microsoft.AspNetCore.Http.Extensions;
using Newtonsoft.Json;
using RestSharp;
using Nop.Core.Domain.Orders;

namespace Nop.Plugin.Payments.LandeRel.Controllers
{
    /// <summary>
    /// Every customer-facing action works on _workContext.CurrentCustomer, so the attribute values
    /// and orders it uses are always those of the customer making the request.
    /// </summary>
    public class PaymentRayanPayController : BasePaymentController
    {
        #region Fields

        private readonly IWorkContext _workContext;
        private readonly ISettingService _settingService;
        private readonly IPaymentService _paymentService;
        private readonly IOrderService _orderService;
        private readonly IOrderProcessingService _orderProcessingService;
        private readonly IPermissionService _permissionService;
        /// <summary>
        /// Source of the per-customer values keyed "RayanPay", "RayanPayToken" and
        /// "RayanPayPaymentId", which Pay and CallBack read.
        /// </summary>
        private readonly IGenericAttributeService _genericAttributeService;
        private readonly ILocalizationService _localizationService;
        private readonly IStoreContext _storeContext;
        private readonly IStoreService _storeService;
        private readonly ILogger _logger;
        private readonly IWebHelper _webHelper;
        /// <summary>
        /// Consulted only by RoundingWarning, to learn whether prices are rounded during
        /// calculation.
        /// </summary>
        private readonly ShoppingCartSettings _shoppingCartSettings;

        /// <summary>
        /// The injected settings instance. CallBack builds the parse URL from its ApiUrl, while the
        /// Configure actions load their own copy for the chosen store scope instead of using this
        /// one.
        /// </summary>
        private readonly RayanPayPaymentSettings _RayanPayPaymentSettings;

        #endregion Fields

        #region Ctor

        public PaymentRayanPayController(IWorkContext workContext,
            ISettingService settingService,
            IPaymentService paymentService,
            IOrderService orderService,
            IOrderProcessingService orderProcessingService,
            IPermissionService permissionService,
            IGenericAttributeService genericAttributeService,
            ILocalizationService localizationService,
            IStoreContext storeContext,
            IStoreService storeService,
            ILogger logger,
            IWebHelper webHelper,
            RayanPayPaymentSettings RayanPayPaymentSettings,
            ShoppingCartSettings shoppingCartSettings)
        {
            _workContext = workContext;
            _settingService = settingService;
            _paymentService = paymentService;
            _orderService = orderService;
            _orderProcessingService = orderProcessingService;
            _permissionService = permissionService;
            _genericAttributeService = genericAttributeService;
            _localizationService = localizationService;
            _storeContext = storeContext;
            _storeService = storeService;
            _logger = logger;
            _webHelper = webHelper;
            _RayanPayPaymentSettings = RayanPayPaymentSettings;
            _shoppingCartSettings = shoppingCartSettings;
        }

        #endregion Ctor

        #region Methods

        /// <summary>
        /// Fills the form from the settings of the active store scope. Scope 0 means all stores and
        /// leaves every override flag false. For a specific store, each _OverrideForStore flag
        /// records whether that store has its own stored value, so the view can show which fields
        /// differ from the shared default.
        /// </summary>
        [AuthorizeAdmin]
        [Area(AreaNames.Admin)]
        public IActionResult Configure()
        {
            if (!_permissionService.Authorize(StandardPermissionProvider.ManagePaymentMethods))
                return AccessDeniedView();

            //load settings for a chosen store scope
            var storeScope = this.GetActiveStoreScopeConfiguration(_storeService, _workContext);
            var RayanPayPaymentSettings = _settingService.LoadSetting<RayanPayPaymentSettings>(storeScope);

            var model = new ConfigurationModel
            {
                ClientID = RayanPayPaymentSettings.ClientID,
                UserName = RayanPayPaymentSettings.UserName,
                UserPassword = RayanPayPaymentSettings.UserPassword,
                SystemCode = RayanPayPaymentSettings.SystemCode,
                ActivationCode = RayanPayPaymentSettings.ActivationCode,
                Toman = RayanPayPaymentSettings.Toman,
                Https = RayanPayPaymentSettings.Https,
                AdditionalFee = RayanPayPaymentSettings.AdditionalFee,
                AdditionalFeePercentage = RayanPayPaymentSettings.AdditionalFeePercentage,

                ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage = RayanPayPaymentSettings.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage,

                BusinessEmail = RayanPayPaymentSettings.BusinessEmail,
                ActiveStoreScopeConfiguration = storeScope
            };
            if (storeScope > 0)
            {
                model.ClientID_OverrideForStore = _settingService.SettingExists(RayanPayPaymentSettings, x => x.ClientID, storeScope);
                model.UserName_OverrideForStore = _settingService.SettingExists(RayanPayPaymentSettings, x => x.UserName, storeScope);
                model.UserPassword_OverrideForStore = _settingService.SettingExists(RayanPayPaymentSettings, x => x.UserPassword, storeScope);
                model.SystemCode_OverrideForStore = _settingService.SettingExists(RayanPayPaymentSettings, x => x.SystemCode, storeScope);
                model.Toman_OverrideForStore = _settingService.SettingExists(RayanPayPaymentSettings, x => x.Toman, storeScope);
                model.Https_OverrideForStore = _settingService.SettingExists(RayanPayPaymentSettings, x => x.Https, storeScope);
                model.ActivationCode_OverrideForStore = _settingService.SettingExists(RayanPayPaymentSettings, x => x.ActivationCode, storeScope);
                model.AdditionalFee_OverrideForStore = _settingService.SettingExists(RayanPayPaymentSettings, x => x.AdditionalFee, storeScope);
                model.AdditionalFeePercentage_OverrideForStore = _settingService.SettingExists(RayanPayPaymentSettings, x => x.AdditionalFeePercentage, storeScope);

                model.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage_OverrideForStore = _settingService.SettingExists(RayanPayPaymentSettings, x => x.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage, storeScope);

                model.BusinessEmail_OverrideForStore = _settingService.SettingExists(RayanPayPaymentSettings, x => x.BusinessEmail, storeScope);
            }

            // The view is addressed by its full plugin path, so it resolves no matter which area
            // or controller folder the request came through.
            return View("~/Plugins/Payments.LandeRel/Views/Configure.cshtml", model);
        }

        /// <summary>
        /// Saves the posted form for the active store scope. An invalid model is answered by the
        /// GET action, which reloads the stored settings, so the rejected input is not echoed back.
        /// </summary>
        [HttpPost]
        [AdminAntiForgery]
        [AuthorizeAdmin]
        [Area(AreaNames.Admin)]
        public IActionResult Configure(ConfigurationModel model)
        {
            if (!_permissionService.Authorize(StandardPermissionProvider.ManagePaymentMethods))
                return AccessDeniedView();

            if (!ModelState.IsValid)
                return Configure();

            var storeScope = this.GetActiveStoreScopeConfiguration(_storeService, _workContext);
            var RayanPayPaymentSettings = _settingService.LoadSetting<RayanPayPaymentSettings>(storeScope);

            // Values are only copied onto the settings object here. Nothing reaches storage until
            // the per-field saves below.
            RayanPayPaymentSettings.ClientID = model.ClientID;
            RayanPayPaymentSettings.UserName = model.UserName;
            RayanPayPaymentSettings.UserPassword = model.UserPassword;
            RayanPayPaymentSettings.SystemCode = "";
            RayanPayPaymentSettings.ActivationCode = model.ActivationCode;
            RayanPayPaymentSettings.Toman = model.Toman;
            RayanPayPaymentSettings.Https = model.Https;
            RayanPayPaymentSettings.BusinessEmail = model.BusinessEmail;
            RayanPayPaymentSettings.AdditionalFee = model.AdditionalFee;
            RayanPayPaymentSettings.AdditionalFeePercentage = model.AdditionalFeePercentage;
            RayanPayPaymentSettings.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage = model.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage;

            // Each save writes the field for the scope when its override flag is set or the scope
            // is all stores, and otherwise removes the store-level value so the shared one
            // applies. Passing false skips the per-call cache clear; the single ClearCache after
            // the last save does it once.
            _settingService.SaveSettingOverridablePerStore(RayanPayPaymentSettings,
                x => x.ClientID, model.ClientID_OverrideForStore, storeScope,
                false);
            _settingService.SaveSettingOverridablePerStore(RayanPayPaymentSettings,
                x => x.UserName, model.UserName_OverrideForStore, storeScope,
                false);
            _settingService.SaveSettingOverridablePerStore(RayanPayPaymentSettings,
                x => x.UserPassword, model.UserPassword_OverrideForStore, storeScope,
                false);
            _settingService.SaveSettingOverridablePerStore(RayanPayPaymentSettings,
                x => x.SystemCode, model.SystemCode_OverrideForStore, storeScope,
                false);
            _settingService.SaveSettingOverridablePerStore(RayanPayPaymentSettings,
                x => x.ActivationCode, model.ActivationCode_OverrideForStore, storeScope,
                false);
            _settingService.SaveSettingOverridablePerStore(RayanPayPaymentSettings,
                x => x.Toman, model.Toman_OverrideForStore, storeScope,
                false);
            _settingService.SaveSettingOverridablePerStore(RayanPayPaymentSettings,
                x => x.Https, model.Https_OverrideForStore, storeScope,
                false);
            _settingService.SaveSettingOverridablePerStore(RayanPayPaymentSettings,
                x => x.BusinessEmail, model.BusinessEmail_OverrideForStore, storeScope,
                false);
            _settingService.SaveSettingOverridablePerStore(RayanPayPaymentSettings,
                x => x.AdditionalFee, model.AdditionalFee_OverrideForStore, storeScope,
                false);
            _settingService.SaveSettingOverridablePerStore(RayanPayPaymentSettings,
                x => x.AdditionalFeePercentage, model.AdditionalFeePercentage_OverrideForStore, storeScope,
                false);
            _settingService.SaveSettingOverridablePerStore(RayanPayPaymentSettings,
                x => x.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage, model.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage_OverrideForStore, storeScope,
                 false);
            // Without this the settings cache could still serve the old values to later loads.
            _settingService.ClearCache();

            SuccessNotification(_localizationService.GetResource("Admin.Plugins.Saved"));
            // Going back through the GET action shows the values as they are now stored, together
            // with the saved notice.
            return Configure();
        }

        /// <summary>
        /// Renders the bank redirect page for the current customer. The page HTML is kept as the
        /// Base64 form of its UTF-8 bytes in the attribute keyed "RayanPay". It is decoded here and
        /// passed to the view as its string model. A stored value that is not valid Base64 makes
        /// FromBase64String throw a FormatException.
        /// </summary>
        public ActionResult Pay()
        {
            GenericAttribute bankPageAttribute = _genericAttributeService.GetAttributesForEntity(_workContext.CurrentCustomer.Id, "Customer")
                                   .FirstOrDefault(ga => ga.Key == "RayanPay");

            string encodedBankPage = "";
            if (bankPageAttribute != null)
                encodedBankPage = bankPageAttribute.Value;


            var base64EncodedBytes = System.Convert.FromBase64String(encodedBankPage);


           
            var PageContent = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);

            return View("~/Plugins/Payments.LandeRel/Views/Pay.cshtml", PageContent);

        }

        /// <summary>
        /// Checks a gateway return for OrderId, which model binding fills from the query string or
        /// form because the CallBack route has no id segment. The bearer token and payment id come
        /// from the current customer's attributes, and each stays empty when its attribute is
        /// missing.
        /// </summary>
        public IActionResult CallBack(int OrderId)
        {

            GenericAttribute tokenAttribute = _genericAttributeService.GetAttributesForEntity(_workContext.CurrentCustomer.Id, "Customer")
                                   .FirstOrDefault(ga => ga.Key == "RayanPayToken");

            string Token = "";
            if (tokenAttribute != null)
                Token = tokenAttribute.Value;

            GenericAttribute paymentIdAttribute = _genericAttributeService.GetAttributesForEntity(_workContext.CurrentCustomer.Id, "Customer")
                                   .FirstOrDefault(ga => ga.Key == "RayanPayPaymentId");
            string PaymentId = "";
            if (paymentIdAttribute != null)
                PaymentId = paymentIdAttribute.Value;

            // Each header and form field becomes one "key=value" string. A key with several values
            // shows them as the comma-joined StringValues text, for example "Accept=a,b".
            List<string> requestHeaders = new List<string>();
            List<string> requestFormItems = new List<string>();

            if (Request.Headers != null && Request.Headers.Count > 0)
            {

                requestHeaders.AddRange(Request.Headers.Where(x => requestHeaders.All(r => r != x.Key))
                    .Select(x => $"{x.Key}={x.Value}"));

            }

            // HasFormContentType is tested first because reading Request.Form on a request without
            // a form content type throws.
            if (Request.HasFormContentType && Request.Form.Count > 0)
            {
                requestFormItems.AddRange(Request.Form.Where(x => requestFormItems.All(r => r != x.Key))
                    .Select(x => $"{x.Key}={x.Value}"));
            }

            // Form posts send their sorted pairs, and any other request sends its raw body read as
            // UTF-8. For example, form fields b=2 and a=1 give "a=1&b=2".
            var requestContent = Request.HasFormContentType
                ? string.Join("&", requestFormItems.OrderBy(x => x))
                : new StreamReader(Request.Body, Encoding.UTF8).ReadToEndAsync().Result;

            // Headers are sorted and joined the same way, so the gateway receives them in a fixed
            // order whatever order they arrived in.
            var header = string.Join("&", requestHeaders.OrderBy(x => x));




            // The endpoint is the configured ApiUrl with the parse path appended as plain text.
            var client = new RestClient(_RayanPayPaymentSettings.ApiUrl + "/api/v1/ipg/payment/response/parse");
            // Timeout.Infinite sets no client-side limit, so the request waits as long as the
            // gateway takes to answer.
            client.Timeout = System.Threading.Timeout.Infinite;
            var request = new RestRequest(Method.POST);
            // The customer's stored token authenticates the parse call.
            request.AddHeader("Authorization", "Bearer " + Token);
            // The JSON body is built by hand. referenceId is written as a bare number, while
            // JsonConvert.ToString quotes and escapes header and content, so quotes or line breaks
            // in them keep the JSON valid. For OrderId 42 the body begins {"referenceId": 42,
            // "header": "...".
            request.AddParameter("application/json", "{\r\n    \"referenceId\": " + OrderId + ",\r\n    \"header\": " + JsonConvert.ToString(header) + ",\r\n    \"content\": " + JsonConvert.ToString(requestContent) + "\r\n}\r\n", ParameterType.RequestBody);
            // Execute reports transport failures through the response instead of throwing, and
            // those responses do not carry status OK, so they fall into the Error branch below.
            var response = client.Execute(request);


          

            // Success needs HTTP 200 and a body whose ReferenceId equals OrderId. The
            // null-conditional turns a body that deserializes to null into a mismatch. With
            // OrderId 42, {"referenceId":42} passes and {"referenceId":41} goes to Error;
            // Newtonsoft matches the property name without regard to case.
            if (response.StatusCode == System.Net.HttpStatusCode.OK
                && JsonConvert.DeserializeObject<FulFillModel>(response.Content)?.ReferenceId == OrderId)
            {
               
                var order = _orderService.GetOrderById(OrderId);
                // The order must exist and belong to the current customer, otherwise nothing on it
                // is changed.
                if (order == null || order.CustomerId != _workContext.CurrentCustomer.Id)
                    return RedirectToAction("Error", "PaymentRayanPay", new { id = OrderId });

                // The gateway payment id read from the customer attribute becomes the order's
                // authorization transaction id.
                order.AuthorizationTransactionId = PaymentId;

                // Saving before MarkOrderAsPaid stores the id even if marking the order paid
                // fails.
                _orderService.UpdateOrder(order);

                _orderProcessingService.MarkOrderAsPaid(order);

                return RedirectToRoute("CheckoutCompleted", new { orderId = order.Id });
            }
            else
            {
               

                return RedirectToAction("Error", "PaymentRayanPay", new { id = OrderId});
            }
        }



        /// <summary>
        /// Shows the failure page. id comes from the optional route segment and may be null; the
        /// view reads orderId and the fixed message from ViewBag.
        /// </summary>
        public IActionResult Error(int? id)
        {

           
              ViewBag.orderId = id;
            ViewBag.result = "پرداخت با موفقیت انجام نشد";

           

            return View("~/Plugins/Payments.LandeRel/Views/Error.cshtml");
        }


        


        /// <summary>
        /// Admin JSON endpoint. It returns the localized warning only when product names and totals
        /// are passed and prices are not rounded during calculation, and an empty Result in every
        /// other case.
        /// </summary>
        [AuthorizeAdmin]
        [Area(AreaNames.Admin)]
        public IActionResult RoundingWarning(bool passProductNamesAndTotals)
        {
            if (!_permissionService.Authorize(StandardPermissionProvider.ManagePaymentMethods))
                return AccessDeniedView();

            //prices and total aren't rounded, so display warning
            if (passProductNamesAndTotals && !_shoppingCartSettings.RoundPricesDuringCalculation)
                return Json(new { Result = _localizationService.GetResource("Plugins.Payments.RayanPay.RoundingWarning") });

            return Json(new { Result = string.Empty });
        }

        /// <summary>
        /// Redirects to the details page of the first order returned by a one-item search over the
        /// current store and customer, or to the home page when that search finds none. Which order
        /// comes first depends on how SearchOrders sorts.
        /// </summary>
        public IActionResult CancelOrder()
        {

            var order = _orderService.SearchOrders(storeId: _storeContext.CurrentStore.Id,
                customerId: _workContext.CurrentCustomer.Id, pageSize: 1).FirstOrDefault();
            if (order != null)
                return RedirectToRoute("OrderDetails", new { orderId = order.Id });

            return RedirectToRoute("HomePage");
        }

        #endregion Methods
    }
}
