/*
 * Connects the store's checkout to an external redirect payment gateway. PostProcessPayment is the
 * live path: it checks the configured credentials, asks the gateway's auth endpoint for a token
 * and starts a payment with that token. It then saves the token, the payment id and a Base64 copy
 * of the returned bank page as generic attributes on the current customer, and redirects the
 * browser to the plugin's Pay route. Any failure redirects to the Error route instead. The utility
 * methods build cart-style or single-total key/value parameters and record the total they produce
 * on the order. The other IPaymentMethod members return fixed values or "not supported" results,
 * and Install and Uninstall add and remove the settings and locale resources.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Nop.Core;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Shipping;
using Nop.Core.Plugins;
using Nop.Plugin.Payments.LandeRel.Models;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Tax;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Nop.Plugin.Payments.LandeRel
{
    /// <summary>
    /// RayanPay payment processor
    /// </summary>
    public class RayanPayPaymentProcessor : BasePlugin, IPaymentMethod
    {

        #region Fields

        /// <summary>
        /// Supplies the primary store currency id that CreateQueryParameters uses to look up the
        /// currency code.
        /// </summary>
        private readonly CurrencySettings _currencySettings;
        /// <summary>
        /// Reads the checkout attribute values stored as XML on the order so AddItemsParameters can
        /// turn them into extra lines.
        /// </summary>
        private readonly ICheckoutAttributeParser _checkoutAttributeParser;
        private readonly ICurrencyService _currencyService;
        private readonly IGenericAttributeService _genericAttributeService;
        /// <summary>
        /// Gives access to the current request, which PostProcessPayment needs to issue redirects
        /// and to read the scheme and host for the callback URL.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ILocalizationService _localizationService;
        private readonly IPaymentService _paymentService;
        private readonly ISettingService _settingService;
        private readonly ITaxService _taxService;
        /// <summary>
        /// Produces the store location prefix for the handler, error, Pay and admin URLs.
        /// </summary>
        private readonly IWebHelper _webHelper;
        /// <summary>
        /// Source of the credentials, API address, Toman flag, business email and additional-fee
        /// values read throughout this class.
        /// </summary>
        private readonly RayanPayPaymentSettings _RayanPayPaymentSettings;
        private readonly ILogger _logger;
        /// <summary>
        /// Gives the current customer, who is the owner of every attribute PostProcessPayment
        /// saves.
        /// </summary>
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Passed to the fee extension in GetAdditionalHandlingFee so the fee can be computed
        /// against the cart.
        /// </summary>
        private readonly IOrderTotalCalculationService _orderTotalCalculationService;


        #endregion

        #region Ctor

        /// <summary>
        /// Receives every dependency by injection and only stores it, so constructing the processor
        /// makes no calls and needs no settings to be valid yet.
        /// </summary>
        public RayanPayPaymentProcessor(CurrencySettings currencySettings,
            ICheckoutAttributeParser checkoutAttributeParser,
            ICurrencyService currencyService,
            IGenericAttributeService genericAttributeService,
            IHttpContextAccessor httpContextAccessor,
            ILocalizationService localizationService,
            IPaymentService paymentService,
            ISettingService settingService,
            ITaxService taxService,
            IWebHelper webHelper,
            ILogger logger,
            RayanPayPaymentSettings RayanPayPaymentSettings,
            IWorkContext workContext,
            IOrderTotalCalculationService orderTotalCalculationService)
        {
            // Plain field assignments; their order has no effect because nothing is read until a
            // method runs.
            this._httpContextAccessor = httpContextAccessor;
            this._currencySettings = currencySettings;
            this._checkoutAttributeParser = checkoutAttributeParser;
            this._currencyService = currencyService;
            this._genericAttributeService = genericAttributeService;
            this._localizationService = localizationService;
            this._paymentService = paymentService;
            this._RayanPayPaymentSettings = RayanPayPaymentSettings;
            this._settingService = settingService;
            this._taxService = taxService;
            this._webHelper = webHelper;
            this._logger= logger;
            _workContext = workContext;

            _orderTotalCalculationService = orderTotalCalculationService;
        }

        #endregion

        #region Utilities
        /// <summary>
        /// Builds the base parameter map shared by both helper styles. The shipping address values
        /// use null-conditional access, so an order with no shipping address, state or country gets
        /// null values instead of an exception. no_shipping is "1" and address_override is "0" when
        /// shipping is not required; otherwise they are "2" and "1". The return, notify and cancel
        /// paths are joined straight onto GetStoreLocation(), so that value has to end with a
        /// slash.
        /// </summary>
        private IDictionary<string, string> CreateQueryParameters(PostProcessPaymentRequest postProcessPaymentRequest)
        {
            // Read once so all three callback URLs share the same prefix.
            var storeLocation = _webHelper.GetStoreLocation();
            return new Dictionary<string, string>
            {
              
                //business
                ["business"] = _RayanPayPaymentSettings.BusinessEmail,

                ["charset"] = "utf-8",

                ["rm"] = "2",

                ["bn"] = RayanPayHelper.NopCommercePartnerCode,

               
                ["currency_code"] = _currencyService.GetCurrencyById(_currencySettings.PrimaryStoreCurrencyId)?.CurrencyCode,

                ["invoice"] = postProcessPaymentRequest.Order.CustomOrderNumber,

               
                ["custom"] = postProcessPaymentRequest.Order.OrderGuid.ToString(),

                ["return"] = $"{storeLocation}Plugins/PaymentRayanPay/PDTHandler",

               
                ["notify_url"] = $"{storeLocation}Plugins/PaymentRayanPay/IPNHandler",

                ["cancel_return"] = $"{storeLocation}Plugins/PaymentRayanPay/CancelOrder",


                ["no_shipping"] = postProcessPaymentRequest.Order.ShippingStatus == ShippingStatus.ShippingNotRequired ? "1" : "2",
                ["address_override"] = postProcessPaymentRequest.Order.ShippingStatus == ShippingStatus.ShippingNotRequired ? "0" : "1",
                ["first_name"] = postProcessPaymentRequest.Order.ShippingAddress?.FirstName,
                ["last_name"] = postProcessPaymentRequest.Order.ShippingAddress?.LastName,
                ["address1"] = postProcessPaymentRequest.Order.ShippingAddress?.Address1,
                ["address2"] = postProcessPaymentRequest.Order.ShippingAddress?.Address2,
                ["city"] = postProcessPaymentRequest.Order.ShippingAddress?.City,
                ["state"] = postProcessPaymentRequest.Order.ShippingAddress?.StateProvince?.Abbreviation,
                ["country"] = postProcessPaymentRequest.Order.ShippingAddress?.Country?.TwoLetterIsoCode,
                ["zip"] = postProcessPaymentRequest.Order.ShippingAddress?.ZipPostalCode,
                ["email"] = postProcessPaymentRequest.Order.ShippingAddress?.Email
            };
        }

        /// <summary>
        /// Builds a cart-style request in which every line gets item_name_N, amount_N and
        /// quantity_N, with N counting up from 1. itemNumber holds the next free N.
        /// Two totals are kept side by side. itemExcludingTax sums the unrounded amounts,
        /// and roundedItemsTotal sums exactly what is written into the parameters.
        /// </summary>
        private void AddItemsParameters(IDictionary<string, string> parameters, PostProcessPaymentRequest postProcessPaymentRequest)
        {
            // These keys go in first. Dictionary.Add throws on a duplicate key, so running this
            // and AddOrderTotalParameters on the same dictionary would fail on the second "cmd".
            parameters.Add("cmd", "_cart");
            parameters.Add("upload", "1");

            // Starts at zero. It collects the unrounded amounts that are later compared with
            // Order.OrderTotal to decide whether a cart discount is needed.
            var itemExcludingTax = decimal.Zero;
            // Tracks the exact sum of what is written into the parameters, so the saved total
            // matches what the gateway will add up.
            var roundedItemsTotal = decimal.Zero;
            // The counter advances only when a line is actually written, so the N suffixes stay
            // contiguous even when attributes or fees are skipped.
            var itemNumber = 1;

            // Every order item gives exactly one numbered line, and its quantity is sent as a
            // separate parameter.
            foreach (var item in postProcessPaymentRequest.Order.OrderItems)
            {
                // Math.Round on a decimal uses round-half-to-even, so 10.005 becomes 10.00 and
                // 10.015 becomes 10.02.
                var roundedItemPrice = Math.Round(item.UnitPriceExclTax, 2);
                // Reads item.Product.Name, so each order item needs its product loaded.
                parameters.Add($"item_name_{itemNumber}", item.Product.Name);
                // The "0.00" format with InvariantCulture always writes a dot separator and two
                // decimals, for example 7.5 becomes "7.50", whatever the server culture is.
                parameters.Add($"amount_{itemNumber}", roundedItemPrice.ToString("0.00", CultureInfo.InvariantCulture));

                parameters.Add($"quantity_{itemNumber}", item.Quantity.ToString());

                // Adds PriceExclTax, the line total, not unit times quantity. With a unit price of
                // 3.333, quantity 3 and PriceExclTax 9.999, this adds 9.999, while the next line
                // adds 3.33 × 3 = 9.99.
                itemExcludingTax += item.PriceExclTax;
                roundedItemsTotal += roundedItemPrice * item.Quantity;

                itemNumber++;
            }

            // Parses the order's checkout attribute XML into value objects. Each of them may add
            // one more line below.
            var checkoutAttributeValues = _checkoutAttributeParser.ParseCheckoutAttributeValues(postProcessPaymentRequest.Order.CheckoutAttributesXml);
            foreach (var val in checkoutAttributeValues)
            {
                // The false argument requests the price without tax, matching the excluding-tax
                // totals kept here.
                var priceAdjustmentBase = _taxService.GetCheckoutAttributePrice(val, false, postProcessPaymentRequest.Order.Customer);
                var roundedPriceAdjustment = Math.Round(priceAdjustmentBase, 2);
                // A value with no attribute is skipped entirely, so it adds nothing to either
                // total and uses no line number.
                if (val.CheckoutAttribute != null)
                {
                    parameters.Add($"item_name_{itemNumber}", val.CheckoutAttribute.Name);
                    parameters.Add($"amount_{itemNumber}", roundedPriceAdjustment.ToString("0.00", CultureInfo.InvariantCulture));

                    // Attribute adjustments are sent as one unit, with the whole price in
                    // amount_N.
                    parameters.Add($"quantity_{itemNumber}", "1");

                    itemExcludingTax += priceAdjustmentBase;
                    roundedItemsTotal += roundedPriceAdjustment;
                    itemNumber++;
                }
            }

            //shipping without tax
            var roundedShippingExclTax = Math.Round(postProcessPaymentRequest.Order.OrderShippingExclTax, 2);
            // The shipping line is added only when the rounded amount is above zero. A shipping
            // charge of 0.004 rounds to 0.00 and produces no line.
            if (roundedShippingExclTax > decimal.Zero)
            {
                parameters.Add($"item_name_{itemNumber}", "Shipping fee");
                parameters.Add($"amount_{itemNumber}", roundedShippingExclTax.ToString("0.00", CultureInfo.InvariantCulture));

                parameters.Add($"quantity_{itemNumber}", "1");

                // The unrounded shipping is used here, matching how item lines feed
                // itemExcludingTax.
                itemExcludingTax += postProcessPaymentRequest.Order.OrderShippingExclTax;
                roundedItemsTotal += roundedShippingExclTax;
                itemNumber++;
            }

            //payment method additional fee without tax
            var roundedPaymentMethodPriceExclTax = Math.Round(postProcessPaymentRequest.Order.PaymentMethodAdditionalFeeExclTax, 2);
            // Same pattern as shipping: the fee becomes a line only if it rounds to more than
            // zero.
            if (roundedPaymentMethodPriceExclTax > decimal.Zero)
            {
                parameters.Add($"item_name_{itemNumber}", "Payment method fee");
                parameters.Add($"amount_{itemNumber}", roundedPaymentMethodPriceExclTax.ToString("0.00", CultureInfo.InvariantCulture));

                parameters.Add($"quantity_{itemNumber}", "1");

                itemExcludingTax += postProcessPaymentRequest.Order.PaymentMethodAdditionalFeeExclTax;
                roundedItemsTotal += roundedPaymentMethodPriceExclTax;
                itemNumber++;
            }

            //tax
            var roundedTax = Math.Round(postProcessPaymentRequest.Order.OrderTax, 2);
            // Tax is sent as its own line because every amount above excludes tax. A rounded tax
            // of zero adds no line.
            if (roundedTax > decimal.Zero)
            {
                parameters.Add($"item_name_{itemNumber}", "Tax amount");
                parameters.Add($"amount_{itemNumber}", roundedTax.ToString("0.00", CultureInfo.InvariantCulture));
                parameters.Add($"quantity_{itemNumber}", "1");

                itemExcludingTax += postProcessPaymentRequest.Order.OrderTax;
                roundedItemsTotal += roundedTax;
                itemNumber++;
            }

            //order totals
            if (itemExcludingTax > postProcessPaymentRequest.Order.OrderTotal)
            {
                //get the difference between what the order total is and what it should be and use that as the "discount".
                var discountTotal = Math.Round(itemExcludingTax - postProcessPaymentRequest.Order.OrderTotal, 2);
                // Lowers the reported total by the same rounded discount that is sent. For
                // example, lines summing to 100.00 against an order total of 80.00 give a discount
                // of 20.00, and roundedItemsTotal falls from 100.00 to 80.00. When the lines do
                // not exceed the order total, no discount key is added.
                roundedItemsTotal -= discountTotal;
                //gift card or rewarded point amount applied to cart in nopCommerce - shows in RayanPay as "discount"
                parameters.Add($"discount_amount_cart", discountTotal.ToString("0.00", CultureInfo.InvariantCulture));
            }

            //save order total that actually sent to RayanPay (used for PDT order total validation)
            _genericAttributeService.SaveAttribute(postProcessPaymentRequest.Order,
                RayanPayHelper.OrderTotalSentToRayanPay, roundedItemsTotal);
        }

        /// <summary>
        /// Single-line alternative to AddItemsParameters: the whole order is sent as one item whose
        /// amount is the order total rounded to two places. It saves the same order attribute, so
        /// whichever helper runs last decides the stored total.
        /// </summary>
        private void AddOrderTotalParameters(IDictionary<string, string> parameters, PostProcessPaymentRequest postProcessPaymentRequest)
        {
            var roundedOrderTotal = Math.Round(postProcessPaymentRequest.Order.OrderTotal, 2);

            parameters.Add("cmd", "_xclick");
            parameters.Add("item_name", "Order Number " + postProcessPaymentRequest.Order.CustomOrderNumber);
            // Formatted like the item amounts: invariant culture and always two decimals.
            parameters.Add("amount", roundedOrderTotal.ToString("0.00", CultureInfo.InvariantCulture));

            //save order total that actually sent to RayanPay (used for PDT order total validation)
            _genericAttributeService.SaveAttribute(postProcessPaymentRequest.Order,
                RayanPayHelper.OrderTotalSentToRayanPay, roundedOrderTotal);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Process a payment
        /// </summary>
        /// <param name="processPaymentRequest">Payment info required for an order processing</param>
        /// <returns>Process payment result</returns>
        public ProcessPaymentResult ProcessPayment(ProcessPaymentRequest processPaymentRequest)
        {
            //No Process Here - Pay Click Button On Checkout
            return new ProcessPaymentResult();
        }

        /// <summary>
        /// Post process payment (used by payment gateways that require redirecting to a third-party URL)
        /// </summary>
        /// <param name="postProcessPaymentRequest">Payment info required for an order processing</param>
        public void PostProcessPayment(PostProcessPaymentRequest postProcessPaymentRequest)
        {
            // Rounded to two places here, then rounded again to a whole number further down.
            var total = Math.Round(postProcessPaymentRequest.Order.OrderTotal,2);
            var id =  postProcessPaymentRequest.Order.Id;
            var clientId = _RayanPayPaymentSettings.ClientID;
            var UserName = _RayanPayPaymentSettings.UserName;
            var UserPassword = _RayanPayPaymentSettings.UserPassword;

            // Only empty strings fail this check. A null setting is not equal to "" and moves on
            // to the token request.
            if(clientId == "" || UserName == "" ||  UserPassword == "")
            {
                // Response.Redirect only sets up the redirect response, so the return after it is
                // what stops the gateway calls from running.
                _httpContextAccessor.HttpContext.Response.Redirect(_webHelper.GetStoreLocation(false) + "Plugins/PaymentRayanPay/Error?resCode=-1&" + "Id=" + id);
                return;
            }

            // ApiUrl is joined straight to a path that starts with a slash, so the setting must
            // not end with one.
            var tokenClient = new RestClient(_RayanPayPaymentSettings.ApiUrl + "/api/v1/auth/token/generate");
            // With an infinite timeout this request thread waits for as long as the gateway takes
            // to answer.
            tokenClient.Timeout = System.Threading.Timeout.Infinite;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            // The anonymous object is serialized with its member names as they are, so the JSON
            // keys are clientId, userName and password.
            request.AddParameter("application/json", JsonConvert.SerializeObject(new { clientId = clientId, userName = UserName, password = UserPassword }), ParameterType.RequestBody);
            IRestResponse response = tokenClient.Execute(request);
            // RestSharp's IsSuccessful is false both for a non-2xx status and for a transport
            // failure, and both cases take the same error redirect.
            if (!response.IsSuccessful)
            {
                _httpContextAccessor.HttpContext.Response.Redirect(_webHelper.GetStoreLocation(false) + "Plugins/PaymentRayanPay/Error?resCode=-1&" + "Id=" + id);
                return;
            }

            // The body is expected to be a single JSON string literal, so a body such as "abc" in
            // quotes gives abc. A JSON object here would make the deserializer throw.
            string token = JsonConvert.DeserializeObject<string>(response.Content);

            // Kept on the customer, not the order, so another checkout by the same customer
            // replaces it.
            _genericAttributeService.SaveAttribute(_workContext.CurrentCustomer, "RayanPayToken", token);

            // Convert.ToInt64 on a decimal rounds to the nearest whole number with ties to even,
            // so 1234.50 becomes 1234 and 1235.50 becomes 1236. No fractional part is sent.
            long longtotal = Convert.ToInt64(total);

            // When the Toman setting is on, the amount sent is ten times the store total, for
            // example 150000 becomes 1500000.
            if (_RayanPayPaymentSettings.Toman)
                longtotal = longtotal * 10;

            // Built from the incoming request's scheme and host, not from the store location, so
            // the callback goes to whichever host the customer used.
            var baseUrl = _httpContextAccessor.HttpContext.Request.Scheme + Uri.SchemeDelimiter + _httpContextAccessor.HttpContext.Request.Host.ToString();

            // The order id goes in the query string so the callback can identify the order.
            string address = baseUrl + "/Plugins/PaymentRayanPay/CallBack?OrderId=" + id;

            var startClient = new RestClient(_RayanPayPaymentSettings.ApiUrl + "/api/v1/ipg/payment/start");
            startClient.Timeout = System.Threading.Timeout.Infinite;
            var startRequest = new RestRequest(Method.POST);
            // Uses the token from the first call, so the token request must finish successfully
            // before this one is built.
            startRequest.AddHeader("Authorization", "Bearer "+ token);
            startRequest.AddHeader("Content-Type", "application/json");
            // The JSON is assembled by hand. referenceId and amount are written as bare numbers
            // and callbackUrl is placed between quotes without escaping. For order 42 with amount
            // 1500000, the body has "referenceId": 42 and "amount": 1500000, followed by the fixed
            // gatewayId, a false gateSwitchingAllowed and the callback URL.
            startRequest.AddParameter("application/json", "{\r\n  \"referenceId\": "+ postProcessPaymentRequest.Order.Id.ToString() + ",\r\n  \"amount\": " + longtotal.ToString("0") + ",\r\n  \"gatewayId\": 100,\r\n  \"gateSwitchingAllowed\": false,\r\n  \"callbackUrl\": \"" + address + "\"\r\n}", ParameterType.RequestBody);
            IRestResponse startResponse = startClient.Execute(startRequest);
            // Same error redirect and early return as the token step, so nothing from this call is
            // saved on failure.
            if (!startResponse.IsSuccessful)
            {
                _httpContextAccessor.HttpContext.Response.Redirect(_webHelper.GetStoreLocation(false) + "Plugins/PaymentRayanPay/Error?resCode=-1&" + "Id=" + id);
                return;
            }

            // Only paymentId and bankRedirectHtml of the parsed model are used below.
            var startResult = JsonConvert.DeserializeObject<RequestPaymentModel>(startResponse.Content);

            // Saved under its own key beside the token so later requests for this customer can
            // read the gateway payment id.
            _genericAttributeService.SaveAttribute(_workContext.CurrentCustomer, "RayanPayPaymentId", startResult.paymentId);

            // The bank page HTML is encoded as UTF-8 and then as Base64 so it can be stored as one
            // attribute string. Reading it back means decoding Base64 first, then UTF-8.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(startResult.bankRedirectHtml);
            string encodedBankPage = System.Convert.ToBase64String(data);

            // Together with the token and payment id this gives three per-customer values, and
            // each new checkout overwrites all of them.
            _genericAttributeService.SaveAttribute(_workContext.CurrentCustomer, "RayanPay", encodedBankPage);

            // All attributes are saved before this redirect, so they already exist when the
            // browser asks for the Pay route.
            _httpContextAccessor.HttpContext.Response.Redirect(_webHelper.GetStoreLocation(false) + "Plugins/PaymentRayanPay/Pay");
        }

        /// <summary>
        /// Gets a value indicating whether customers can complete a payment after order is placed but not completed (for redirection payment methods)
        /// </summary>
        /// <param name="order">Order</param>
        /// <returns>Result</returns>
        public bool CanRePostProcessPayment(Order order)
        {
            // A null order is rejected before its creation time is read.
            if (order == null)
                throw new ArgumentNullException(nameof(order));

            //let's ensure that at least 5 seconds passed after order is placed
            //P.S. there's no any particular reason for that. we just do it
            if ((DateTime.UtcNow - order.CreatedOnUtc).TotalSeconds < 5)
                return false;

            // True once at least five seconds have passed since the order was created. An order
            // created three seconds ago gives false.
            return true;
        }

        /// <summary>
        /// Returns false for every cart, so this method is never hidden at checkout.
        /// </summary>
        public bool HidePaymentMethod(IList<ShoppingCartItem> cart)
        {
            return false;
        }

        /// <summary>
        /// Gets additional handling fee
        /// </summary>
        /// <returns>Additional handling fee</returns>
        public decimal GetAdditionalHandlingFee(IList<ShoppingCartItem> cart)
        {
            // Passes the fixed fee and the percentage flag to the shared fee calculation. The flag
            // decides whether AdditionalFee is used as an amount or as a percentage.
            return this.CalculateAdditionalFee(_orderTotalCalculationService, cart,
                 _RayanPayPaymentSettings.AdditionalFee, _RayanPayPaymentSettings.AdditionalFeePercentage);
        }

        /// <summary>
        /// Captures payment
        /// </summary>
        /// <param name="capturePaymentRequest">Capture payment request</param>
        /// <returns>Capture payment result</returns>
        public CapturePaymentResult Capture(CapturePaymentRequest capturePaymentRequest)
        {
            // Every unsupported operation returns a result with a single error message, consistent
            // with the Support* properties below being false.
            return new CapturePaymentResult { Errors = new[] { "Capture method not supported" } };
        }

        /// <summary>
        /// Refunds a payment
        /// </summary>
        /// <param name="refundPaymentRequest">Request</param>
        /// <returns>Result</returns>
        public RefundPaymentResult Refund(RefundPaymentRequest refundPaymentRequest)
        {
            // Refunds, full or partial, always come back with this one error.
            return new RefundPaymentResult { Errors = new[] { "Refund method not supported" } };
        }

        /// <summary>
        /// Voids a payment
        /// </summary>
        /// <param name="voidPaymentRequest">Request</param>
        /// <returns>Result</returns>
        public VoidPaymentResult Void(VoidPaymentRequest voidPaymentRequest)
        {
            // Voids get the same fixed single-error result.
            return new VoidPaymentResult { Errors = new[] { "Void method not supported" } };
        }

        /// <summary>
        /// Process recurring payment
        /// </summary>
        /// <param name="processPaymentRequest">Payment info required for an order processing</param>
        /// <returns>Process payment result</returns>
        public ProcessPaymentResult ProcessRecurringPayment(ProcessPaymentRequest processPaymentRequest)
        {
            // Recurring payments are refused here, matching RecurringPaymentType.NotSupported.
            return new ProcessPaymentResult { Errors = new[] { "Recurring payment not supported" } };
        }

        /// <summary>
        /// Cancels a recurring payment
        /// </summary>
        /// <param name="cancelPaymentRequest">Request</param>
        /// <returns>Result</returns>
        public CancelRecurringPaymentResult CancelRecurringPayment(CancelRecurringPaymentRequest cancelPaymentRequest)
        {
            // Cancelling a recurring payment has nothing to cancel and returns the same kind of
            // error.
            return new CancelRecurringPaymentResult { Errors = new[] { "Recurring payment not supported" } };
        }


        /// <summary>
        /// Validate payment form
        /// </summary>
        /// <param name="form">The parsed form values</param>
        /// <returns>List of validating errors</returns>
        public IList<string> ValidatePaymentForm(IFormCollection form)
        {
            // No form fields are checked, so the payment form always passes validation.
            return new List<string>();
        }

        /// <summary>
        /// Get payment information
        /// </summary>
        /// <param name="form">The parsed form values</param>
        /// <returns>Payment info holder</returns>
        public ProcessPaymentRequest GetPaymentInfo(IFormCollection form)
        {
            // Nothing is taken from the form. The empty request relies on the order data that
            // PostProcessPayment reads later.
            return new ProcessPaymentRequest();
        }

        /// <summary>
        /// Gets a configuration page URL
        /// </summary>
        public override string GetConfigurationPageUrl()
        {
            // The admin configuration route is built on the store location, like the other plugin
            // URLs.
            return $"{_webHelper.GetStoreLocation()}Admin/PaymentRayanPay/Configure";
        }

        public void GetPublicViewComponent(out string viewComponentName)
        {
            // Checkout renders the view component with this name for the payment info step.
            viewComponentName = "PaymentRayanPay";
        }

        /// <summary>
        /// Install the plugin
        /// </summary>
        public override void Install()
        {
            //settings
            _settingService.SaveSetting(new RayanPayPaymentSettings
            {

                ClientID = "1",
                UserName = "1",
                UserPassword = "1",
                SystemCode = "",
                ActivationCode = "",
                Https = false,
                Toman = true,
                ApiUrl = "https://pms.rayanpay.com"
            });

            //locales
            this.AddOrUpdatePluginLocaleResource("plugins.payments.RayanPay.instructions", "درگاه پرداخت اینترنتی رایان پی");
            // These keys provide the checkout label and description text for the payment method.
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.paymentmethoddescription", "رایان پی");

            // Each configuration field gets a label key and a matching .Hint key shown as help on
            // the admin form.
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.OrderId", "شماره درخواست رایان پی");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.OrderId.Hint", "شماره ای غیر تکراری که در هر بار قبل از رفتن به درگاه بانک ارسال می شود");

            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.ClientID", "شماره مشتری");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.ClientID.Hint", "شماره مشتری رایان پی");


            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.UserName", "نام کاربری");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.UserName.Hint", "نام کاربری.");

            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.UserPassword", "رمز عبور");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.UserPassword.Hint", "رمز عبور");

            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.ActivationCode", "کد فعالسازی");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.ActivationCode.Hint", "کد فعالسازی");

            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.SystemCode", "کد سیستم");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.SystemCode.Hint", "کد سیستم");

            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.Toman", "استفاده از تومان");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.Toman.Hint", "در صورتی که قیمت کالاها بر حسب تومان می باشد ، این گزینه را تیک بزنید");

            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.Https", "Https");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.Https.Hint", "Https");


            // Text shown at checkout before the customer is sent to the gateway.
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.RedirectionTip", "برای تکمیل سفارش به درگاه پرداخت رایان پی هدایت خواهید شد");

            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.BusinessEmail", "Business Email");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.BusinessEmail.Hint", "Specify your RayanPay business email.");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.AdditionalFee", "هزینه های اضافی");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.AdditionalFee.Hint", "هزینه های اضافی برای مطالبه از مشتریان خود وارد نمایید");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.AdditionalFeePercentage", "هزینه اضافی. از درصد استفاده نمایید");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.AdditionalFeePercentage.Hint", "تعیین اینکه آیا  درصد هزینه های اضافی به کل سفارش اعمال شود. اگر فعال نشود ، یک مقدار ثابت استفاده می شود");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage", "بازگشت به صفحه جزئیات سفارش");
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.Fields.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage.Hint", "Enable if a customer should be redirected to the order details page when he clicks \"return to store\" link on RayanPay site WITHOUT completing a payment");
            // Warning text about rounding, tied to the two-place rounding the helpers apply to
            // each amount.
            this.AddOrUpdatePluginLocaleResource("Plugins.Payments.RayanPay.RoundingWarning", "Prices are not rounded during calculation, so the totals sent to RayanPay may differ from the order total. Turn on price rounding in the shopping cart settings.");

            // Runs after the settings and locale resources are written, so the base install that
            // marks the plugin installed comes last.
            base.Install();
        }

        /// <summary>
        /// Uninstall the plugin
        /// </summary>
        public override void Uninstall()
        {
            // Removes the whole settings object that Install saved.
            _settingService.DeleteSetting<RayanPayPaymentSettings>();

            // Each resource is deleted by its exact key string, so a key added in Install must be
            // listed here by the same string to be removed.
            this.DeletePluginLocaleResource("plugins.payments.RayanPay.instructions");

            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.OrderId");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.ClientID");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.UserName");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.UserPassword");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.ActivationCode");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.SystemCode");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.Toman");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.Https");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.Https.Hint");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.RedirectionTip");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.BusinessEmail");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.BusinessEmail.Hint");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.AdditionalFee");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.AdditionalFee.Hint");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.AdditionalFeePercentage");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.AdditionalFeePercentage.Hint");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.Fields.ReturnFromRayanPayWithoutPaymentRedirectsToOrderDetailsPage.Hint");
            this.DeletePluginLocaleResource("Plugins.Payments.RayanPay.RoundingWarning");
            // Runs last, after the plugin's own data has been deleted.
            base.Uninstall();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether capture is supported
        /// </summary>
        public bool SupportCapture => false;

        /// <summary>
        /// Gets a value indicating whether partial refund is supported
        /// </summary>
        public bool SupportPartiallyRefund => false;

        /// <summary>
        /// Gets a value indicating whether refund is supported
        /// </summary>
        public bool SupportRefund => false;

        /// <summary>
        /// Gets a value indicating whether void is supported
        /// </summary>
        public bool SupportVoid => false;

        /// <summary>
        /// Gets a recurring payment type of payment method
        /// </summary>
        public RecurringPaymentType RecurringPaymentType => RecurringPaymentType.NotSupported;

        /// <summary>
        /// Gets a payment method type
        /// </summary>
        public PaymentMethodType PaymentMethodType => PaymentMethodType.Redirection;

        /// <summary>
        /// Gets a value indicating whether we should display a payment information page for this plugin
        /// </summary>
        public bool SkipPaymentInfo => false;

        /// <summary>
        /// Gets a payment method description that will be displayed on checkout pages in the public store
        /// </summary>
        public string PaymentMethodDescription => _localizationService.GetResource("Plugins.Payments.RayanPay.PaymentMethodDescription");

        #endregion
    }
}
