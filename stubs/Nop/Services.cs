// Stand-in for the shop host's Nop.Services: the services the plugin and the example call, kept in memory.
// Written from the plugin's calls; the shop host itself is not available here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Core.Plugins;

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        T LoadSetting<T>(int storeId = 0) where T : ISettings, new();
        void SaveSetting<T>(T settings, int storeId = 0) where T : ISettings, new();
        void SaveSettingOverridablePerStore<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector,
            bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new();
        bool SettingExists<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new();
        void DeleteSetting<T>() where T : ISettings, new();
        void ClearCache();
    }

    /// <summary>
    /// Settings kept as invariant strings under "type.property" per store; a store without its own
    /// value reads the shared one (store 0).
    /// </summary>
    public class SettingService : ISettingService
    {
        private readonly ConcurrentDictionary<(string Key, int StoreId), string> _settings = new();

        private static string Key<T>(string propertyName) => $"{typeof(T).Name}.{propertyName}".ToLowerInvariant();

        private static string PropertyName<T, TPropType>(Expression<Func<T, TPropType>> keySelector) =>
            ((MemberExpression)keySelector.Body).Member.Name;

        private void Set<T>(string propertyName, object value, int storeId) =>
            _settings[(Key<T>(propertyName), storeId)] = Convert.ToString(value, CultureInfo.InvariantCulture);

        public T LoadSetting<T>(int storeId = 0) where T : ISettings, new()
        {
            var settings = new T();
            // Every public property is set here, including ones nopCommerce skips. nopCommerce
            // passes over properties that cannot be both read and written or whose converter
            // cannot read strings; for those, SetValue or the conversion throws in this stub.
            foreach (var property in typeof(T).GetProperties())
            {
                if (!_settings.TryGetValue((Key<T>(property.Name), storeId), out var value) &&
                    !_settings.TryGetValue((Key<T>(property.Name), 0), out value))
                    continue;
                property.SetValue(settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
            }
            return settings;
        }

        public void SaveSetting<T>(T settings, int storeId = 0) where T : ISettings, new()
        {
            foreach (var property in typeof(T).GetProperties())
                Set<T>(property.Name, property.GetValue(settings), storeId);
        }

        public void SaveSettingOverridablePerStore<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector,
            bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new()
        {
            if (overrideForStore || storeId == 0)
                Set<T>(PropertyName(keySelector), keySelector.Compile()(settings), storeId);
            else
                _settings.TryRemove((Key<T>(PropertyName(keySelector)), storeId), out _);
        }

        public bool SettingExists<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new() =>
            _settings.ContainsKey((Key<T>(PropertyName(keySelector)), storeId));

        public void DeleteSetting<T>() where T : ISettings, new()
        {
            foreach (var key in _settings.Keys.Where(k => k.Key.StartsWith(Key<T>(""))))
                _settings.TryRemove(key, out _);
        }

        public void ClearCache()
        {
            // nothing is cached
        }
    }
}

namespace Nop.Services.Common
{
    public interface IGenericAttributeService
    {
        IList<GenericAttribute> GetAttributesForEntity(int entityId, string keyGroup);
        void SaveAttribute<TPropType>(BaseEntity entity, string key, TPropType value, int storeId = 0);
    }

    /// <summary>Attributes per entity id, with the entity's type name as key group; saving a key again replaces it.</summary>
    public class GenericAttributeService : IGenericAttributeService
    {
        private readonly List<GenericAttribute> _attributes = new();

        public IList<GenericAttribute> GetAttributesForEntity(int entityId, string keyGroup)
        {
            lock (_attributes)
                return _attributes.Where(a => a.EntityId == entityId && a.KeyGroup == keyGroup).ToList();
        }

        /// <summary>
        /// This stub stores an empty or whitespace value like any other. nopCommerce deletes the
        /// existing attribute instead, and inserts nothing for a new key.
        /// </summary>
        public void SaveAttribute<TPropType>(BaseEntity entity, string key, TPropType value, int storeId = 0)
        {
            var keyGroup = entity.GetType().Name;
            lock (_attributes)
            {
                _attributes.RemoveAll(a => a.EntityId == entity.Id && a.KeyGroup == keyGroup && a.Key == key && a.StoreId == storeId);
                _attributes.Add(new GenericAttribute
                {
                    EntityId = entity.Id,
                    KeyGroup = keyGroup,
                    Key = key,
                    Value = Convert.ToString(value, CultureInfo.InvariantCulture),
                    StoreId = storeId
                });
            }
        }
    }
}

namespace Nop.Services.Localization
{
    public interface ILocalizationService
    {
        string GetResource(string resourceKey);
        void AddOrUpdateResource(string resourceKey, string resourceValue);
        void DeleteResource(string resourceKey);
    }

    /// <summary>Resources by case-insensitive key; a missing key reads back as the key itself.</summary>
    public class LocalizationService : ILocalizationService
    {
        private readonly ConcurrentDictionary<string, string> _resources = new(StringComparer.OrdinalIgnoreCase);

        public string GetResource(string resourceKey) => _resources.TryGetValue(resourceKey, out var value) ? value : resourceKey;

        public void AddOrUpdateResource(string resourceKey, string resourceValue) => _resources[resourceKey] = resourceValue;

        public void DeleteResource(string resourceKey) => _resources.TryRemove(resourceKey, out _);
    }

    public static class LocalizationExtensions
    {
        public static void AddOrUpdatePluginLocaleResource(this BasePlugin plugin, string resourceName, string resourceValue) =>
            EngineContext.Resolve<ILocalizationService>().AddOrUpdateResource(resourceName, resourceValue);

        public static void DeletePluginLocaleResource(this BasePlugin plugin, string resourceName) =>
            EngineContext.Resolve<ILocalizationService>().DeleteResource(resourceName);
    }
}

namespace Nop.Services.Logging
{
    public interface ILogger
    {
    }

    public class Logger : ILogger
    {
    }
}

namespace Nop.Services.Directory
{
    public interface ICurrencyService
    {
        Currency GetCurrencyById(int currencyId);
    }

    /// <summary>The currencies the host registers.</summary>
    public class CurrencyService : ICurrencyService
    {
        private readonly IEnumerable<Currency> _currencies;

        public CurrencyService(IEnumerable<Currency> currencies)
        {
            _currencies = currencies;
        }

        public Currency GetCurrencyById(int currencyId) => _currencies.FirstOrDefault(c => c.Id == currencyId);
    }
}

namespace Nop.Services.Tax
{
    public interface ITaxService
    {
        decimal GetCheckoutAttributePrice(CheckoutAttributeValue value, bool includingTax, Customer customer);
    }

    /// <summary>No tax rates: a checkout attribute costs its price adjustment.</summary>
    public class TaxService : ITaxService
    {
        /// <summary>
        /// This stub ignores includingTax and customer. nopCommerce applies the customer's tax rate
        /// to the price adjustment.
        /// </summary>
        public decimal GetCheckoutAttributePrice(CheckoutAttributeValue value, bool includingTax, Customer customer) => value.PriceAdjustment;
    }
}

namespace Nop.Services.Orders
{
    public interface ICheckoutAttributeParser
    {
        IList<CheckoutAttributeValue> ParseCheckoutAttributeValues(string attributesXml);
    }

    /// <summary>Reads &lt;Attributes&gt;&lt;CheckoutAttribute Name="..." PriceAdjustment="..."/&gt;&lt;/Attributes&gt;.</summary>
    public class CheckoutAttributeParser : ICheckoutAttributeParser
    {
        /// <summary>
        /// nopCommerce reads attribute ids from this XML and loads the values from the database.
        /// This stub takes names and price adjustments from the XML itself.
        /// </summary>
        public IList<CheckoutAttributeValue> ParseCheckoutAttributeValues(string attributesXml) =>
            string.IsNullOrEmpty(attributesXml)
                ? new List<CheckoutAttributeValue>()
                : XElement.Parse(attributesXml).Elements("CheckoutAttribute").Select(e => new CheckoutAttributeValue
                {
                    CheckoutAttribute = new CheckoutAttribute { Name = (string)e.Attribute("Name") },
                    PriceAdjustment = (decimal)e.Attribute("PriceAdjustment")
                }).ToList();
    }

    public interface IOrderService
    {
        Order GetOrderById(int orderId);
        void InsertOrder(Order order);
        void UpdateOrder(Order order);
        IList<Order> SearchOrders(int storeId = 0, int customerId = 0, int pageSize = int.MaxValue);
    }

    public class OrderService : IOrderService
    {
        private readonly List<Order> _orders = new();

        public Order GetOrderById(int orderId)
        {
            lock (_orders)
                return _orders.FirstOrDefault(o => o.Id == orderId);
        }

        public void InsertOrder(Order order)
        {
            lock (_orders)
            {
                // Ids count up from 1 in insertion order, and the custom number is the id. In
                // nopCommerce the database assigns the id and order placement sets the custom
                // number.
                order.Id = _orders.Count + 1;
                order.CustomOrderNumber = order.Id.ToString();
                _orders.Add(order);
            }
        }

        public void UpdateOrder(Order order)
        {
            // orders are kept as objects: a change is already stored
        }

        /// <summary>Newest first; 0 for a store or customer matches all.</summary>
        public IList<Order> SearchOrders(int storeId = 0, int customerId = 0, int pageSize = int.MaxValue)
        {
            lock (_orders)
                return _orders.Where(o => (storeId == 0 || o.StoreId == storeId) && (customerId == 0 || o.CustomerId == customerId))
                    .OrderByDescending(o => o.CreatedOnUtc).ThenByDescending(o => o.Id).Take(pageSize).ToList();
        }
    }

    public interface IOrderProcessingService
    {
        void MarkOrderAsPaid(Order order);
    }

    public class OrderProcessingService : IOrderProcessingService
    {
        private readonly IOrderService _orderService;

        public OrderProcessingService(IOrderService orderService)
        {
            _orderService = orderService;
        }

        /// <summary>
        /// Only the status is set here. nopCommerce's MarkOrderAsPaid also checks that the order
        /// may be marked paid, records the paid date and a note, and raises an event.
        /// </summary>
        public void MarkOrderAsPaid(Order order)
        {
            order.PaymentStatus = PaymentStatus.Paid;
            _orderService.UpdateOrder(order);
        }
    }

    public interface IOrderTotalCalculationService
    {
        decimal GetShoppingCartTotal(IList<ShoppingCartItem> cart);
    }

    /// <summary>No shipping, tax or discounts: a cart costs its items.</summary>
    public class OrderTotalCalculationService : IOrderTotalCalculationService
    {
        public decimal GetShoppingCartTotal(IList<ShoppingCartItem> cart) => cart.Sum(item => item.Product.Price * item.Quantity);
    }
}

namespace Nop.Services.Payments
{
    using Nop.Services.Orders;

    public interface IPaymentMethod : IPlugin
    {
        ProcessPaymentResult ProcessPayment(ProcessPaymentRequest processPaymentRequest);
        void PostProcessPayment(PostProcessPaymentRequest postProcessPaymentRequest);
        bool HidePaymentMethod(IList<ShoppingCartItem> cart);
        decimal GetAdditionalHandlingFee(IList<ShoppingCartItem> cart);
        CapturePaymentResult Capture(CapturePaymentRequest capturePaymentRequest);
        RefundPaymentResult Refund(RefundPaymentRequest refundPaymentRequest);
        VoidPaymentResult Void(VoidPaymentRequest voidPaymentRequest);
        ProcessPaymentResult ProcessRecurringPayment(ProcessPaymentRequest processPaymentRequest);
        CancelRecurringPaymentResult CancelRecurringPayment(CancelRecurringPaymentRequest cancelPaymentRequest);
        bool CanRePostProcessPayment(Order order);
        IList<string> ValidatePaymentForm(IFormCollection form);
        ProcessPaymentRequest GetPaymentInfo(IFormCollection form);
        void GetPublicViewComponent(out string viewComponentName);
        bool SupportCapture { get; }
        bool SupportPartiallyRefund { get; }
        bool SupportRefund { get; }
        bool SupportVoid { get; }
        RecurringPaymentType RecurringPaymentType { get; }
        PaymentMethodType PaymentMethodType { get; }
        bool SkipPaymentInfo { get; }
        string PaymentMethodDescription { get; }
    }

    public interface IPaymentService
    {
    }

    public class PaymentService : IPaymentService
    {
    }

    public class ProcessPaymentRequest
    {
    }

    public class PostProcessPaymentRequest
    {
        public Order Order { get; set; }
    }

    public class CapturePaymentRequest
    {
    }

    public class RefundPaymentRequest
    {
    }

    public class VoidPaymentRequest
    {
    }

    public class CancelRecurringPaymentRequest
    {
    }

    public abstract class PaymentResult
    {
        public IList<string> Errors { get; set; } = new List<string>();
    }

    public class ProcessPaymentResult : PaymentResult
    {
    }

    public class CapturePaymentResult : PaymentResult
    {
    }

    public class RefundPaymentResult : PaymentResult
    {
    }

    public class VoidPaymentResult : PaymentResult
    {
    }

    public class CancelRecurringPaymentResult : PaymentResult
    {
    }

    /// <summary>
    /// nopCommerce's CalculateAdditionalFee returns a zero or negative fee unchanged, even with
    /// usePercentage, and takes the percentage of the total without the payment fee. This stub
    /// applies the percentage to any fee.
    /// </summary>
    public static class PaymentExtensions
    {
        /// <summary>A fixed amount, or that percent of the cart's total.</summary>
        public static decimal CalculateAdditionalFee(this IPaymentMethod paymentMethod,
            IOrderTotalCalculationService orderTotalCalculationService, IList<ShoppingCartItem> cart,
            decimal fee, bool usePercentage) =>
            usePercentage ? orderTotalCalculationService.GetShoppingCartTotal(cart) * fee / 100 : fee;
    }
}

namespace Nop.Services.Security
{
    public class PermissionRecord
    {
        public string SystemName { get; set; }
    }

    public static class StandardPermissionProvider
    {
        public static readonly PermissionRecord ManagePaymentMethods = new() { SystemName = "ManagePaymentMethods" };
    }

    public interface IPermissionService
    {
        bool Authorize(PermissionRecord permission);
    }

    /// <summary>Every permission is granted to the customers the host names, and to no one else.</summary>
    public class PermissionService : IPermissionService
    {
        private readonly IWorkContext _workContext;
        private readonly ISet<int> _grantedCustomerIds;

        public PermissionService(IWorkContext workContext, IEnumerable<int> grantedCustomerIds)
        {
            _workContext = workContext;
            _grantedCustomerIds = grantedCustomerIds.ToHashSet();
        }

        /// <summary>
        /// This stub ignores the permission argument. nopCommerce checks it against the current
        /// customer's roles.
        /// </summary>
        public bool Authorize(PermissionRecord permission) => _grantedCustomerIds.Contains(_workContext.CurrentCustomer.Id);
    }
}

namespace Nop.Services.Stores
{
    public interface IStoreService
    {
        IList<Store> GetAllStores();
    }

    /// <summary>The stores the host registers.</summary>
    public class StoreService : IStoreService
    {
        private readonly IList<Store> _stores;

        public StoreService(IEnumerable<Store> stores)
        {
            _stores = stores.ToList();
        }

        public IList<Store> GetAllStores() => _stores;
    }

    /// <summary>The current store is the first one.</summary>
    public class StoreContext : IStoreContext
    {
        public StoreContext(IStoreService storeService)
        {
            // nopCommerce picks the store whose host matches the request and falls back to the
            // first. This stub always takes the first, and First throws when no store is
            // registered.
            CurrentStore = storeService.GetAllStores().First();
        }

        public Store CurrentStore { get; }
    }
}
