/*
 * Follows a payment from checkout through the gateway and back. Placing an order starts a payment
 * at the gateway and redirects to the Pay page. That page carries the bank page, whose form posts
 * the paymentId to the shop's CallBack address. The gateway's parse call answers only for a
 * payment that MarkPaid has marked, so each test decides through MarkPaid whether the shopper
 * paid. Orders are numbered from 1 in each fresh host, and the gateway keys payments by that order
 * id.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Nop.Core.Domain.Payments;
using Nop.Services.Orders;
using Xunit;

namespace Tests
{
    public class PayTests
    {
        /// <summary>Places an order, opens the Pay page and posts its bank form back as the shopper would.</summary>
        private static async Task<string> PayAtTheBankAsync(Shop shop, bool paid)
        {
            // This is the first order in a fresh host, so its id is 1.
            var placed = await shop.PlaceOrderAsync("150000");
            Assert.Equal("http://localhost/Plugins/PaymentRayanPay/Pay", placed.Headers.Location.OriginalString);
            var (callback, answer) = await ReadBankPageAsync(shop);
            // BankPage HTML-encodes the form's action and ReadPageAsync decodes it again, which
            // yields the callback address with the order id.
            Assert.Equal("http://localhost/Plugins/PaymentRayanPay/CallBack?OrderId=1", callback);
            if (paid)
                shop.Gateway.MarkPaid(1);
            var response = await shop.Client.PostAsync(callback, answer);
            // Read from Location because the client does not follow redirects.
            return response.Headers.Location.OriginalString;
        }

        /// <summary>The callback address of the bank page on the Pay page, and the answer its form posts.</summary>
        private static async Task<(string, FormUrlEncodedContent)> ReadBankPageAsync(Shop shop)
        {
            var bankPage = await shop.ReadPageAsync("/Plugins/PaymentRayanPay/Pay");
            var paymentId = Regex.Match(bankPage, "name=\"paymentId\" value=\"(\\d+)\"").Groups[1].Value;
            return (Regex.Match(bankPage, "<form method=\"post\" action=\"([^\"]+)\"").Groups[1].Value,
                new FormUrlEncodedContent(new Dictionary<string, string> { ["paymentId"] = paymentId }));
        }

        [Fact]
        public async Task Paid_order_is_marked_paid_and_completed()
        {
            await using var shop = await Shop.StartAsync();
            await shop.ConfigureAsync();

            Assert.Equal("/checkout/completed/1", await PayAtTheBankAsync(shop, paid: true));

            var order = shop.Get<IOrderService>().GetOrderById(1);
            Assert.Equal(PaymentStatus.Paid, order.PaymentStatus);
            // The order keeps the gateway's paymentId as its transaction id.
            Assert.Equal(shop.Gateway.Payments[1].PaymentId.ToString(), order.AuthorizationTransactionId);
        }

        [Fact]
        public async Task Paid_answer_for_another_order_leaves_this_order_unpaid()
        {
            await using var shop = await Shop.StartAsync();
            await shop.ConfigureAsync();
            await shop.PlaceOrderAsync("1000");
            // Keeps only the answer for order 1's payment.
            var (_, firstAnswer) = await ReadBankPageAsync(shop);
            await shop.PlaceOrderAsync("150000");
            shop.Gateway.MarkPaid(1);

            // The gateway reports order 1's payment as paid with referenceId 1. Posted to order
            // 2's callback, that answer must still end on order 2's error page.
            var response = await shop.Client.PostAsync("/Plugins/PaymentRayanPay/CallBack?OrderId=2", firstAnswer);

            Assert.Equal("/Plugins/PaymentRayanPay/Error/2", response.Headers.Location.OriginalString);
            Assert.Equal(PaymentStatus.Pending, shop.Get<IOrderService>().GetOrderById(2).PaymentStatus);
        }

        [Fact]
        public async Task Unpaid_order_goes_to_the_error_page()
        {
            await using var shop = await Shop.StartAsync();
            await shop.ConfigureAsync();

            Assert.Equal("/Plugins/PaymentRayanPay/Error/1", await PayAtTheBankAsync(shop, paid: false));

            Assert.Equal(PaymentStatus.Pending, shop.Get<IOrderService>().GetOrderById(1).PaymentStatus);
            var page = await shop.ReadPageAsync("/Plugins/PaymentRayanPay/Error/1");
            Assert.Contains("پرداخت با موفقیت انجام نشد", page);
            Assert.Contains("Order: 1", page);
        }

        [Theory]
        [InlineData("true", 12340)]
        [InlineData("false", 1234)]
        public async Task Gateway_gets_the_rounded_total_times_ten_in_Toman(string toman, long amount)
        {
            await using var shop = await Shop.StartAsync();
            await shop.ConfigureAsync(("Toman", toman));

            await shop.PlaceOrderAsync("1234.50");

            Assert.Equal(amount, shop.Gateway.Payments[1].Amount);
        }

        [Theory]
        [InlineData("")]
        [InlineData("wrong")]
        public async Task Empty_or_refused_credentials_go_to_the_error_page(string password)
        {
            await using var shop = await Shop.StartAsync();
            // With an empty or wrong password, the token call returns 401, because the posted
            // account must equal Shop.Merchant field for field.
            await shop.ConfigureAsync(("UserPassword", password));

            var response = await shop.PlaceOrderAsync("150000");

            // The shop redirects with resCode -1 for order 1, and no payment reaches the gateway.
            Assert.Equal("http://localhost/Plugins/PaymentRayanPay/Error?resCode=-1&Id=1", response.Headers.Location.OriginalString);
            Assert.Empty(shop.Gateway.Payments);
        }

        [Fact]
        public async Task Callback_for_an_unknown_order_goes_to_the_error_page()
        {
            await using var shop = await Shop.StartAsync();
            await shop.ConfigureAsync();

            // Order 99 was never placed, and the empty form carries no paymentId.
            var response = await shop.Client.PostAsync("/Plugins/PaymentRayanPay/CallBack?OrderId=99", new FormUrlEncodedContent([]));

            Assert.Equal("/Plugins/PaymentRayanPay/Error/99", response.Headers.Location.OriginalString);
            // the same for a callback without a form, as a link opened from the browser
            response = await shop.Client.GetAsync("/Plugins/PaymentRayanPay/CallBack?OrderId=99");
            Assert.Equal("/Plugins/PaymentRayanPay/Error/99", response.Headers.Location.OriginalString);
        }
    }
}
