/*
 * Serves the host's shop pages around one payment method. Confirm turns the posted form into a
 * cart and lets the payment method hide itself, validate and process. It then stores a pending
 * order and hands it to PostProcessPayment, which answers the request. Completed and Details show
 * an order with a Pay now button while it is unpaid and may be re-posted, and Pay repeats the
 * post-processing under the same rule. Orders are looked up only for the current customer, and
 * StoreScope records the customer's chosen store before sending them to the payment method's
 * configuration page.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Shipping;
using Nop.Services.Common;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Web.Framework.Controllers;

namespace Example
{
    /// <summary>The host's pages: home with the order form, checkout, order details.</summary>
    public class ShopController : Controller
    {
        private readonly IPaymentMethod _paymentMethod;
        private readonly IOrderService _orderService;
        private readonly IOrderTotalCalculationService _orderTotalCalculationService;
        private readonly IGenericAttributeService _genericAttributeService;
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;

        public ShopController(IPaymentMethod paymentMethod, IOrderService orderService,
            IOrderTotalCalculationService orderTotalCalculationService, IGenericAttributeService genericAttributeService,
            IWorkContext workContext, IStoreContext storeContext)
        {
            _paymentMethod = paymentMethod;
            _orderService = orderService;
            _orderTotalCalculationService = orderTotalCalculationService;
            _genericAttributeService = genericAttributeService;
            _workContext = workContext;
            _storeContext = storeContext;
        }

        public IActionResult Home() => View(_paymentMethod);

        /// <summary>Chooses the store whose settings the configuration page edits (0: all stores).</summary>
        public IActionResult StoreScope(int storeId)
        {
            // The choice is saved in the customer's store-0 attribute slot, replacing any earlier
            // choice.
            _genericAttributeService.SaveAttribute(_workContext.CurrentCustomer, ControllerExtensions.StoreScopeAttribute, storeId);
            return Redirect(_paymentMethod.GetConfigurationPageUrl());
        }

        [HttpPost]
        public IActionResult Confirm()
        {
            var form = Request.Form;
            // The name, price and quantity fields are parallel arrays read by index, so they must
            // have equal length. Names Tea and Cup with prices 2.50 and 4 and quantities 3 and 0
            // give one item, Tea × 3 at 2.50, and Cup is dropped. Prices are parsed invariantly,
            // while quantities use the current culture.
            var cart = form["name"].Select((name, i) => new ShoppingCartItem
            {
                Product = new Product { Name = name, Price = decimal.Parse(form["price"][i], CultureInfo.InvariantCulture) },
                Quantity = int.Parse(form["quantity"][i])
            }).Where(item => item.Quantity > 0).ToList();
            if (_paymentMethod.HidePaymentMethod(cart))
                return Content("The payment method is not available for this cart.");
            // ProcessPayment runs even when validation reports errors, because it is evaluated as
            // the argument of Concat. Both error lists are shown together.
            var errors = _paymentMethod.ValidatePaymentForm(form)
                .Concat(_paymentMethod.ProcessPayment(_paymentMethod.GetPaymentInfo(form)).Errors).ToList();
            if (errors.Any())
                return Content(string.Join(Environment.NewLine, errors));

            // The fee uses the filtered cart and is added once to the total: items worth 7.50 plus
            // a 0.50 fee give 8.00.
            var fee = _paymentMethod.GetAdditionalHandlingFee(cart);
            var order = new Order
            {
                OrderGuid = Guid.NewGuid(),
                StoreId = _storeContext.CurrentStore.Id,
                CustomerId = _workContext.CurrentCustomer.Id,
                Customer = _workContext.CurrentCustomer,
                OrderItems = cart.Select(item => new OrderItem
                {
                    Product = item.Product,
                    Quantity = item.Quantity,
                    UnitPriceExclTax = item.Product.Price,
                    PriceExclTax = item.Product.Price * item.Quantity
                }).ToList(),
                PaymentMethodAdditionalFeeExclTax = fee,
                OrderTotal = _orderTotalCalculationService.GetShoppingCartTotal(cart) + fee,
                PaymentStatus = PaymentStatus.Pending,
                ShippingStatus = ShippingStatus.ShippingNotRequired,
                CreatedOnUtc = DateTime.UtcNow
            };
            // InsertOrder gives the order its Id before the payment method receives it.
            _orderService.InsertOrder(order);
            return PostProcess(order);
        }

        public IActionResult Completed(int orderId) => OrderPage(orderId, "Thank you, your order is placed");

        public IActionResult Details(int orderId) => OrderPage(orderId, "Order details");

        /// <summary>Payment again for an unpaid order, when the payment method allows it.</summary>
        [HttpPost]
        public IActionResult Pay(int orderId)
        {
            var order = FindOrder(orderId);
            if (order == null)
                return NotFound();
            // A paid order, or one the payment method will not take again, goes back to its
            // details page without paying.
            if (order.PaymentStatus == PaymentStatus.Paid || !_paymentMethod.CanRePostProcessPayment(order))
                return RedirectToRoute("OrderDetails", new { orderId });
            return PostProcess(order);
        }

        /// <summary>The payment method redirects the shopper itself.</summary>
        private IActionResult PostProcess(Order order)
        {
            _paymentMethod.PostProcessPayment(new PostProcessPaymentRequest { Order = order });
            // Nothing further is written, which leaves the response the payment method produced.
            return new EmptyResult();
        }

        private Order FindOrder(int orderId)
        {
            var order = _orderService.GetOrderById(orderId);
            // A missing order and another customer's order both come back as null, so the pages
            // answer 404 for either.
            return order?.CustomerId == _workContext.CurrentCustomer.Id ? order : null;
        }

        private IActionResult OrderPage(int orderId, string title)
        {
            var order = FindOrder(orderId);
            if (order == null)
                return NotFound();
            // This is the same condition as Pay, so the button only appears when Pay would
            // post-process.
            var pay = order.PaymentStatus != PaymentStatus.Paid && _paymentMethod.CanRePostProcessPayment(order)
                ? $"<form method=\"post\" action=\"/orderdetails/{order.Id}/pay\"><button type=\"submit\">Pay now</button></form>"
                : "";
            return Content("<!DOCTYPE html><html><body>" +
                $"<h1>{title}</h1><p>Order {order.Id}: total {order.OrderTotal.ToString(CultureInfo.InvariantCulture)}, " +
                $"payment status {order.PaymentStatus}, transaction {order.AuthorizationTransactionId}</p>" +
                $"{pay}<p><a href=\"/\">Home</a></p></body></html>", "text/html");
        }
    }
}
