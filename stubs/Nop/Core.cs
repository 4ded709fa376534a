// Stand-in for the shop host's Nop.Core: the domain types and members the plugin and the example use.
// Written from the plugin's calls; the shop host itself is not available here.
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Stores;

namespace Nop.Core
{
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }

    public interface IWebHelper
    {
        string GetStoreLocation(bool? useSsl = null);
    }

    public interface IWorkContext
    {
        Customer CurrentCustomer { get; }
    }

    public interface IStoreContext
    {
        Store CurrentStore { get; }
    }

    /// <summary>The store location is the scheme and host of the current request.</summary>
    public class WebHelper : IWebHelper
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public WebHelper(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// This stub ignores useSsl and copies the request's scheme. nopCommerce's WebHelper uses
        /// useSsl to choose between http and https.
        /// </summary>
        public string GetStoreLocation(bool? useSsl = null)
        {
            var request = _httpContextAccessor.HttpContext.Request;
            return $"{request.Scheme}://{request.Host}/";
        }
    }

    /// <summary>One current customer for the whole run.</summary>
    public class WorkContext : IWorkContext
    {
        public WorkContext(Customer customer)
        {
            CurrentCustomer = customer;
        }

        /// <summary>
        /// The customer is fixed for the whole run in this stub, unlike nopCommerce, which finds
        /// the customer of each request from authentication or a guest cookie.
        /// </summary>
        public Customer CurrentCustomer { get; }
    }
}

namespace Nop.Core.Infrastructure
{
    /// <summary>Resolves host services for code that gets none injected: the current request's, else the host's.</summary>
    public static class EngineContext
    {
        public static IServiceProvider Current { get; set; }

        public static T Resolve<T>()
        {
            var services = new HttpContextAccessor().HttpContext?.RequestServices ?? Current;
            return (T)services.GetService(typeof(T));
        }
    }
}

namespace Nop.Core.Configuration
{
    public interface ISettings
    {
    }
}

namespace Nop.Core.Plugins
{
    public interface IPlugin
    {
        string GetConfigurationPageUrl();
        void Install();
        void Uninstall();
    }

    public abstract class BasePlugin : IPlugin
    {
        public virtual string GetConfigurationPageUrl() => null;

        public virtual void Install()
        {
        }

        public virtual void Uninstall()
        {
        }
    }
}

namespace Nop.Core.Domain.Customers
{
    public class Customer : BaseEntity
    {
    }
}

namespace Nop.Core.Domain.Stores
{
    public class Store : BaseEntity
    {
        public string Name { get; set; }
    }
}

namespace Nop.Core.Domain.Common
{
    public class GenericAttribute : BaseEntity
    {
        public int EntityId { get; set; }
        public string KeyGroup { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public int StoreId { get; set; }
    }

    public class Address : BaseEntity
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string ZipPostalCode { get; set; }
        public Directory.StateProvince StateProvince { get; set; }
        public Directory.Country Country { get; set; }
    }
}

namespace Nop.Core.Domain.Directory
{
    public class Currency : BaseEntity
    {
        public string CurrencyCode { get; set; }
    }

    public class CurrencySettings : Configuration.ISettings
    {
        public int PrimaryStoreCurrencyId { get; set; }
    }

    public class StateProvince : BaseEntity
    {
        public string Abbreviation { get; set; }
    }

    public class Country : BaseEntity
    {
        public string TwoLetterIsoCode { get; set; }
    }
}

namespace Nop.Core.Domain.Catalog
{
    public class Product : BaseEntity
    {
        public string Name { get; set; }
        public decimal Price { get; set; }
    }
}

namespace Nop.Core.Domain.Orders
{
    using Nop.Core.Domain.Catalog;
    using Nop.Core.Domain.Common;
    using Nop.Core.Domain.Payments;
    using Nop.Core.Domain.Shipping;

    public class Order : BaseEntity
    {
        public Guid OrderGuid { get; set; }
        public string CustomOrderNumber { get; set; }
        public int StoreId { get; set; }
        public int CustomerId { get; set; }
        public Customer Customer { get; set; }
        public decimal OrderShippingExclTax { get; set; }
        public decimal PaymentMethodAdditionalFeeExclTax { get; set; }
        public decimal OrderTax { get; set; }
        public decimal OrderTotal { get; set; }
        public string CheckoutAttributesXml { get; set; }
        public string AuthorizationTransactionId { get; set; }
        public PaymentStatus PaymentStatus { get; set; }
        public ShippingStatus ShippingStatus { get; set; }
        public Address ShippingAddress { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public IList<OrderItem> OrderItems { get; set; } = new List<OrderItem>();
    }

    public class OrderItem : BaseEntity
    {
        public Product Product { get; set; }
        public int Quantity { get; set; }
        public decimal UnitPriceExclTax { get; set; }
        public decimal PriceExclTax { get; set; }
    }

    public class ShoppingCartItem : BaseEntity
    {
        public Product Product { get; set; }
        public int Quantity { get; set; }
    }

    public class ShoppingCartSettings : Configuration.ISettings
    {
        public bool RoundPricesDuringCalculation { get; set; }
    }

    public class CheckoutAttribute : BaseEntity
    {
        public string Name { get; set; }
    }

    public class CheckoutAttributeValue : BaseEntity
    {
        public CheckoutAttribute CheckoutAttribute { get; set; }
        public decimal PriceAdjustment { get; set; }
    }
}

namespace Nop.Core.Domain.Payments
{
    /// <summary>
    /// Only two of nopCommerce's payment statuses are defined here; their values match it.
    /// </summary>
    public enum PaymentStatus
    {
        Pending = 10,
        Paid = 30
    }

    public enum RecurringPaymentType
    {
        NotSupported = 0
    }

    public enum PaymentMethodType
    {
        Redirection = 15
    }
}

namespace Nop.Core.Domain.Shipping
{
    public enum ShippingStatus
    {
        ShippingNotRequired = 10
    }
}
