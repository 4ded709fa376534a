/*
 * Calls the payment processor and the settings and localization services directly in a fresh host.
 * The tests cover install and uninstall, the handling fee, the retry delay, the unsupported
 * operations and the gateway error messages. Settings saved through ISettingService reach
 * Shop.Processor because it resolves the processor in a new scope.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Orders;
using Nop.Plugin.Payments.LandeRel;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Xunit;

namespace Tests
{
    public class PluginTests
    {
        [Fact]
        public async Task Install_seeds_the_settings_and_adds_the_resources()
        {
            await using var shop = await Shop.StartAsync();

            var settings = shop.Get<ISettingService>().LoadSetting<RayanPayPaymentSettings>();
            // Install seeds "1" for all three credentials and turns Toman on.
            Assert.Equal(("1", "1", "1", true), (settings.ClientID, settings.UserName, settings.UserPassword, settings.Toman));
            var localization = shop.Get<ILocalizationService>();
            Assert.Equal("رایان پی", localization.GetResource("Plugins.Payments.RayanPay.PaymentMethodDescription"));
            // GetResource returns the key itself when a resource is missing, as the uninstall test
            // shows, so a different value means the resource was added.
            Assert.NotEqual("Plugins.Payments.RayanPay.RoundingWarning", localization.GetResource("Plugins.Payments.RayanPay.RoundingWarning"));
        }

        [Fact]
        public async Task Uninstall_removes_the_settings_and_the_resources()
        {
            await using var shop = await Shop.StartAsync();

            shop.Processor.Uninstall();

            // After Uninstall, the setting is gone and both resources fall back to their keys.
            Assert.False(shop.Get<ISettingService>().SettingExists(new RayanPayPaymentSettings(), x => x.ClientID));
            var localization = shop.Get<ILocalizationService>();
            Assert.Equal("Plugins.Payments.RayanPay.Fields.ClientID", localization.GetResource("Plugins.Payments.RayanPay.Fields.ClientID"));
            Assert.Equal("Plugins.Payments.RayanPay.RoundingWarning", localization.GetResource("Plugins.Payments.RayanPay.RoundingWarning"));
        }

        [Theory]
        [InlineData(false, 1000, 1000)]
        [InlineData(true, 10, 15000)]
        public async Task Additional_fee_is_fixed_or_a_percentage_of_the_cart(bool percentage, decimal fee, decimal expected)
        {
            await using var shop = await Shop.StartAsync();
            var settingService = shop.Get<ISettingService>();
            var settings = settingService.LoadSetting<RayanPayPaymentSettings>();
            settings.AdditionalFee = fee;
            settings.AdditionalFeePercentage = percentage;
            // Saved before Processor is read, so the new scope picks up the fee.
            settingService.SaveSetting(settings);

            var cart = new List<ShoppingCartItem> { new() { Product = new Product { Price = 75000 }, Quantity = 2 } };
            Assert.Equal(expected, shop.Processor.GetAdditionalHandlingFee(cart));
        }

        [Fact]
        public async Task Payment_can_be_retried_five_seconds_after_the_order()
        {
            await using var shop = await Shop.StartAsync();
            var processor = shop.Processor;

            // Two seconds after the order is too soon, and six is past the five-second delay. A
            // null order throws instead of returning false.
            Assert.False(processor.CanRePostProcessPayment(new Order { CreatedOnUtc = DateTime.UtcNow.AddSeconds(-2) }));
            Assert.True(processor.CanRePostProcessPayment(new Order { CreatedOnUtc = DateTime.UtcNow.AddSeconds(-6) }));
            Assert.Throws<ArgumentNullException>(() => processor.CanRePostProcessPayment(null));
        }

        [Fact]
        public async Task Capture_refund_void_and_recurring_are_not_supported()
        {
            await using var shop = await Shop.StartAsync();
            var processor = shop.Processor;

            // Each unsupported call returns a result with exactly one error message.
            Assert.Equal("Capture method not supported", Assert.Single(processor.Capture(new()).Errors));
            Assert.Equal("Refund method not supported", Assert.Single(processor.Refund(new()).Errors));
            Assert.Equal("Void method not supported", Assert.Single(processor.Void(new()).Errors));
            Assert.Equal("Recurring payment not supported", Assert.Single(processor.ProcessRecurringPayment(new()).Errors));
            Assert.Equal("Recurring payment not supported", Assert.Single(processor.CancelRecurringPayment(new()).Errors));
        }

        [Fact]
        public void Gateway_codes_have_messages_and_unknown_codes_none()
        {
            // A known code maps to its message, and an unknown one gives an empty string without
            // throwing.
            Assert.Equal("Payment failed.", Utility.ErrorCode("Code", "Declined"));
            Assert.Equal("", Utility.ErrorCode("Code", "NoSuchCode"));
        }
    }
}
