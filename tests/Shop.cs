using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Services.Payments;
using RayanPay.Gateway;
using Xunit;

// The example sets the host's services for the plugin's installer once at its start: one host at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The example host in-process, talking to the gateway stand-in on a free loopback port.</summary>
    public sealed class Shop : IAsyncDisposable
    {
        public static readonly RayanPayGateway.Account Merchant = new("merchant", "shop", "secret");

        private readonly WebApplicationFactory<Program> _factory;

        private Shop(RayanPayGateway gateway, string stores, string admins)
        {
            Gateway = gateway;
            _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder
                .UseSetting("Shop:Stores", stores)
                .UseSetting("Shop:Admins", admins)
                .UseSetting("RayanPay:ApiUrl", gateway.Url));
            Client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        }

        public static async Task<Shop> StartAsync(string stores = "Main store", string admins = "1")
        {
            var gateway = new RayanPayGateway(0, Merchant);
            await gateway.StartAsync();
            return new Shop(gateway, stores, admins);
        }

        public RayanPayGateway Gateway { get; }

        public HttpClient Client { get; }

        public T Get<T>() => _factory.Services.GetRequiredService<T>();

        /// <summary>The processor as the host builds it for a request, with the settings saved so far.</summary>
        public IPaymentMethod Processor => _factory.Services.CreateScope().ServiceProvider.GetRequiredService<IPaymentMethod>();

        /// <summary>Posts the configuration page: the merchant account, no fee, Toman on, and the fields given.</summary>
        public Task<HttpResponseMessage> ConfigureAsync(params (string Name, string Value)[] fields)
        {
            var form = new Dictionary<string, string>
            {
                ["ClientID"] = Merchant.ClientId,
                ["UserName"] = Merchant.UserName,
                ["UserPassword"] = Merchant.Password,
                ["AdditionalFee"] = "0",
                ["Toman"] = "true"
            };
            foreach (var (name, value) in fields)
                form[name] = value;
            return Client.PostAsync("/Admin/PaymentRayanPay/Configure", new FormUrlEncodedContent(form));
        }

        /// <summary>Places an order of one product at this price.</summary>
        public Task<HttpResponseMessage> PlaceOrderAsync(string price) =>
            Client.PostAsync("/checkout/confirm", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["name"] = "Book",
                ["price"] = price,
                ["quantity"] = "1"
            }));

        public async Task<string> ReadPageAsync(string url) => WebUtility.HtmlDecode(await Client.GetStringAsync(url));

        public async ValueTask DisposeAsync()
        {
            await _factory.DisposeAsync();
            await Gateway.DisposeAsync();
        }
    }
}
