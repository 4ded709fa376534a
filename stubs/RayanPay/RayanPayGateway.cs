// Stand-in for the RayanPay payment gateway, which cannot be reached here: a small web server on loopback
// with the three calls the plugin makes. It is a billing stand-in: every payment stays unpaid, and only a
// test's own call to MarkPaid marks one paid; no endpoint, argument or setting does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace RayanPay.Gateway
{
    public class RayanPayGateway : IAsyncDisposable
    {
        public record Account(string ClientId, string UserName, string Password);

        public record PaymentStart(long ReferenceId, long Amount, string CallbackUrl);

        /// <param name="Content">the bank's answer as the shop received it: the form fields, key=value joined by &amp;</param>
        public record ResponseParse(string Content);

        public class Payment
        {
            public int PaymentId { get; init; }
            public long ReferenceId { get; init; }
            public long Amount { get; init; }
            public string CallbackUrl { get; init; }
            public bool Paid { get; set; }
        }

        private readonly WebApplication _app;
        private readonly ConcurrentDictionary<string, bool> _tokens = new();
        private readonly ConcurrentDictionary<long, Payment> _payments = new();
        private int _lastPaymentId;

        /// <param name="port">the loopback port; 0 takes a free one</param>
        public RayanPayGateway(int port, Account merchant)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            _app = builder.Build();

            _app.MapPost("/api/v1/auth/token/generate", (Account account) =>
            {
                if (account != merchant)
                    return Results.Unauthorized();
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = true;
                return Results.Json(token);
            });

            _app.MapPost("/api/v1/ipg/payment/start", (HttpRequest request, PaymentStart start) =>
            {
                if (!Authorized(request))
                    return Results.Unauthorized();
                var payment = _payments[start.ReferenceId] = new Payment
                {
                    PaymentId = Interlocked.Increment(ref _lastPaymentId),
                    ReferenceId = start.ReferenceId,
                    Amount = start.Amount,
                    CallbackUrl = start.CallbackUrl
                };
                return Results.Json(new { paymentId = payment.PaymentId, bankRedirectHtml = BankPage(payment) });
            });

            _app.MapPost("/api/v1/ipg/payment/response/parse", (HttpRequest request, ResponseParse parse) =>
            {
                if (!Authorized(request))
                    return Results.Unauthorized();
                // the bank's answer names the payment; the answer is that payment's, whichever order it was for
                var paymentId = QueryHelpers.ParseQuery(parse.Content ?? "")["paymentId"].ToString();
                var payment = _payments.Values.FirstOrDefault(p => p.PaymentId.ToString() == paymentId);
                return payment is { Paid: true }
                    ? Results.Json(new { paymentId = payment.PaymentId, referenceId = payment.ReferenceId })
                    : Results.BadRequest(new { message = "The payment is not paid." });
            });
        }

        /// <summary>The address it listens on, once started.</summary>
        public string Url => _app.Urls.First();

        /// <summary>The payments started, by reference id (the order id).</summary>
        public IReadOnlyDictionary<long, Payment> Payments => _payments;

        public Task StartAsync() => _app.StartAsync();

        public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

        public ValueTask DisposeAsync() => _app.DisposeAsync();

        /// <summary>For tests only: the shopper paid at the bank.</summary>
        public void MarkPaid(long referenceId) => _payments[referenceId].Paid = true;

        private bool Authorized(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") && _tokens.ContainsKey(header["Bearer ".Length..]);
        }

        /// <summary>The page that stands for the bank's: it posts the shopper back to the callback address.</summary>
        private static string BankPage(Payment payment) =>
            "<!DOCTYPE html><html><body><h1>Bank (RayanPay gateway stand-in)</h1>" +
            $"<p>Payment {payment.PaymentId}, order {payment.ReferenceId}: {payment.Amount} Rials</p>" +
            $"<form method=\"post\" action=\"{WebUtility.HtmlEncode(payment.CallbackUrl)}\">" +
            $"<input type=\"hidden\" name=\"paymentId\" value=\"{payment.PaymentId}\" />" +
            "<button type=\"submit\">Return to the shop</button></form></body></html>";
    }
}
