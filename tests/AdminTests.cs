/*
 * Drives the admin configuration page, the rounding-warning endpoint, order cancellation and the
 * checkout view through the in-process host that Shop starts, reading pages and redirect targets
 * over its HttpClient. Each test starts a fresh host and gateway, so the seeded ClientID "1" holds
 * until a test posts the form through ConfigureAsync. ConfigureAsync fills in the merchant
 * account, a zero fee and Toman on before it applies its own fields. Redirects are not followed,
 * so each request's Location header is what gets checked.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Nop.Core.Domain.Orders;
using Nop.Plugin.Payments.LandeRel;
using Nop.Services.Configuration;
using Nop.Services.Orders;
using Xunit;

namespace Tests
{
    public class AdminTests
    {
        [Fact]
        public async Task Configure_shows_the_settings_with_their_labels()
        {
            await using var shop = await Shop.StartAsync();

            // Takes the href of the first anchor whose text starts with Configure. The test
            // client's base address makes it an absolute localhost link.
            var link = Regex.Match(await shop.ReadPageAsync("/"), "<a href=\"([^\"]+)\">Configure").Groups[1].Value;
            Assert.Equal("http://localhost/Admin/PaymentRayanPay/Configure", link);
            var page = await shop.ReadPageAsync(link);

            // The label must carry the localized resource text, not the property name, and the
            // input must show the seeded ClientID.
            Assert.Contains("<label for=\"ClientID\">شماره مشتری</label>", page);
            Assert.Contains("id=\"ClientID\" name=\"ClientID\" type=\"text\" value=\"1\"", page);
        }

        [Fact]
        public async Task Configure_saves_and_the_next_checkout_sees_it()
        {
            await using var shop = await Shop.StartAsync();

            var response = await shop.ConfigureAsync(("AdditionalFee", "1000"));

            Assert.Contains("The settings are saved.", await response.Content.ReadAsStringAsync());
            // "merchant" is Shop.Merchant's ClientId, which ConfigureAsync sends as a default
            // field.
            Assert.Equal("merchant", shop.Get<ISettingService>().LoadSetting<RayanPayPaymentSettings>().ClientID);
            // Processor resolves in a new scope, so it reads the settings just saved. With an
            // empty cart and a fixed fee, the result is the posted 1000.
            Assert.Equal(1000, shop.Processor.GetAdditionalHandlingFee([]));
        }

        [Fact]
        public async Task Configure_saves_an_override_for_the_chosen_store_only()
        {
            await using var shop = await Shop.StartAsync(stores: "Main store,Second store");
            // With two stores, GetActiveStoreScopeConfiguration returns the chosen id when it
            // names an existing store, so the next post targets store 2.
            await shop.Client.GetAsync("/storescope/2");

            // Only ClientID carries its override flag, so only ClientID gets a value of its own
            // for store 2.
            await shop.ConfigureAsync(("ClientID", "second"), ("ClientID_OverrideForStore", "true"));

            var settingService = shop.Get<ISettingService>();
            Assert.Equal("second", settingService.LoadSetting<RayanPayPaymentSettings>(2).ClientID);
            Assert.Equal("1", settingService.LoadSetting<RayanPayPaymentSettings>(0).ClientID);
            // UserName was posted without an override flag, so store 2 has no entry for it.
            Assert.False(settingService.SettingExists(new RayanPayPaymentSettings(), x => x.UserName, 2));
            var page = await shop.ReadPageAsync("/Admin/PaymentRayanPay/Configure");
            // The override checkbox comes back checked for store 2. The required message is the
            // one MVC adds for a non-nullable bool.
            Assert.Contains("checked=\"checked\" data-val=\"true\" data-val-required=\"The ClientID_OverrideForStore field is required.\" id=\"ClientID_OverrideForStore\"", page);
        }

        [Fact]
        public async Task Configure_with_a_value_that_does_not_bind_shows_the_page_again_and_saves_nothing()
        {
            await using var shop = await Shop.StartAsync();

            // "abc" does not bind to the decimal fee, so the page returns with status 200 and the
            // binding error. The error text is HTML-decoded before matching.
            var response = await shop.ConfigureAsync(("AdditionalFee", "abc"));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("The value 'abc' is not valid", WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync()));
            // ClientID stays "1" although the form carried "merchant": nothing was saved.
            Assert.Equal("1", shop.Get<ISettingService>().LoadSetting<RayanPayPaymentSettings>().ClientID);
        }

        [Fact]
        public async Task Admin_pages_are_denied_without_the_permission()
        {
            // An empty admin list leaves the current customer without the admin permission.
            await using var shop = await Shop.StartAsync(admins: "");

            Assert.Equal(HttpStatusCode.Forbidden, (await shop.Client.GetAsync("/Admin/PaymentRayanPay/Configure")).StatusCode);
            // The post is refused as well, which is why the seeded ClientID is still there
            // afterwards.
            Assert.Equal(HttpStatusCode.Forbidden, (await shop.ConfigureAsync()).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await shop.Client.GetAsync("/Admin/PaymentRayanPay/RoundingWarning")).StatusCode);
            Assert.Equal("1", shop.Get<ISettingService>().LoadSetting<RayanPayPaymentSettings>().ClientID);
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public async Task Rounding_warning_shows_when_totals_are_passed_unrounded(bool passProductNamesAndTotals, bool warned)
        {
            await using var shop = await Shop.StartAsync();

            var json = await shop.Client.GetStringAsync($"/Admin/PaymentRayanPay/RoundingWarning?passProductNamesAndTotals={passProductNamesAndTotals}");

            // The result string is empty when no warning applies.
            var result = JsonDocument.Parse(json).RootElement.GetProperty("result").GetString();
            Assert.Equal(warned, result.Length > 0);
        }

        [Fact]
        public async Task Cancel_order_goes_to_the_latest_order_else_home()
        {
            await using var shop = await Shop.StartAsync();

            // With no orders, the customer is sent home.
            Assert.Equal("/", (await shop.Client.GetAsync("/Plugins/PaymentRayanPay/CancelOrder")).Headers.Location.OriginalString);

            var orderService = shop.Get<IOrderService>();
            orderService.InsertOrder(new Order { CustomerId = 1, StoreId = 1, CreatedOnUtc = System.DateTime.UtcNow.AddMinutes(-1) });
            orderService.InsertOrder(new Order { CustomerId = 1, StoreId = 1, CreatedOnUtc = System.DateTime.UtcNow });
            // Of customer 1's two orders, the newer one, inserted second, is the target. The older
            // one was created a minute earlier.
            Assert.Equal("/orderdetails/2", (await shop.Client.GetAsync("/Plugins/PaymentRayanPay/CancelOrder")).Headers.Location.OriginalString);
        }

        [Fact]
        public async Task Checkout_shows_the_description_and_the_payment_info_view()
        {
            await using var shop = await Shop.StartAsync();

            var page = await shop.ReadPageAsync("/");

            // The method name is the PaymentMethodDescription resource text that PluginTests reads
            // after install.
            Assert.Contains("Payment method: رایان پی", page);
            Assert.Contains("<p>برای تکمیل سفارش به درگاه پرداخت رایان پی هدایت خواهید شد</p>", page);
        }
    }
}
