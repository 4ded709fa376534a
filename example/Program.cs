// The host's part: a short shop that loads the RayanPay plugin, with the stand-in services of stubs/Nop.
// Shop:Stores names the stores (comma-separated), Shop:Admins the customer ids that may administer them,
// RayanPay:ApiUrl the gateway's address.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Plugin.Payments.LandeRel;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Services.Tax;

var builder = WebApplication.CreateBuilder(args);
var services = builder.Services;
services.AddHttpContextAccessor();
// Every request runs as customer 1, so PermissionService grants permissions only when Shop:Admins
// lists 1.
services.AddSingleton<IWorkContext>(new WorkContext(new Customer { Id = 1 }));
// Stores are numbered from 1 in the order listed, so "Main, Outlet" gives Main id 1 and Outlet id
// 2. StoreContext makes the first one current, so an empty Shop:Stores makes resolving it throw.
services.AddSingleton<IStoreService>(sp => new StoreService(List(sp, "Shop:Stores")
    .Select((name, i) => new Store { Id = i + 1, Name = name })));
services.AddSingleton<IStoreContext, StoreContext>();
// The ids are parsed when the service is first resolved, so a non-numeric entry throws then, not
// at startup.
services.AddSingleton<IPermissionService>(sp => new PermissionService(sp.GetRequiredService<IWorkContext>(),
    List(sp, "Shop:Admins").Select(int.Parse)));
services.AddSingleton<ISettingService, SettingService>();
services.AddSingleton<IGenericAttributeService, GenericAttributeService>();
services.AddSingleton<ILocalizationService, LocalizationService>();
services.AddSingleton<IOrderService, OrderService>();
services.AddSingleton<IOrderProcessingService, OrderProcessingService>();
services.AddSingleton<IOrderTotalCalculationService, OrderTotalCalculationService>();
services.AddSingleton<ICheckoutAttributeParser, CheckoutAttributeParser>();
services.AddSingleton<ICurrencyService, CurrencyService>();
services.AddSingleton<ITaxService, TaxService>();
services.AddSingleton<IPaymentService, PaymentService>();
services.AddSingleton<ILogger, Logger>();
services.AddSingleton<IWebHelper, WebHelper>();
AddSettings<RayanPayPaymentSettings>();
AddSettings<CurrencySettings>();
AddSettings<ShoppingCartSettings>();
services.AddScoped<IPaymentMethod, RayanPayPaymentProcessor>();
// UseMvc below needs endpoint routing turned off. The application part lets MVC find the
// controllers in the plugin's assembly.
services.AddMvc(options => options.EnableEndpointRouting = false)
    .AddApplicationPart(typeof(RayanPayPaymentProcessor).Assembly);

var app = builder.Build();
// This is set before the startup scope because EngineContext.Resolve falls back to this provider
// when there is no current request.
EngineContext.Current = app.Services;
// The payment method and the settings are scoped services, so they are resolved from a scope
// rather than from the root provider.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<ILocalizationService>().AddOrUpdateResource("Admin.Plugins.Saved", "The settings are saved.");
    // Install runs before the URL is saved, so the configured URL replaces whatever the settings
    // hold after Install.
    scope.ServiceProvider.GetRequiredService<IPaymentMethod>().Install();
    var settingService = scope.ServiceProvider.GetRequiredService<ISettingService>();
    // Store 0 is the shared level: every store without its own ApiUrl reads the one saved here.
    var settings = settingService.LoadSetting<RayanPayPaymentSettings>();
    settings.ApiUrl = app.Configuration["RayanPay:ApiUrl"];
    settingService.SaveSetting(settings);
}

app.UseMvc(routes =>
{
    // Routes match in registration order, so the plugin's routes win over the host's routes below.
    new RouteProvider().RegisterRoutes(routes);
    routes.MapRoute("areas", "{area:exists}/{controller}/{action}/{id?}");
    routes.MapRoute("HomePage", "", new { controller = "Shop", action = "Home" });
    routes.MapRoute("StoreScope", "storescope/{storeId}", new { controller = "Shop", action = "StoreScope" });
    routes.MapRoute("CheckoutConfirm", "checkout/confirm", new { controller = "Shop", action = "Confirm" });
    routes.MapRoute("CheckoutCompleted", "checkout/completed/{orderId}", new { controller = "Shop", action = "Completed" });
    routes.MapRoute("OrderDetails", "orderdetails/{orderId}", new { controller = "Shop", action = "Details" });
    routes.MapRoute("OrderPay", "orderdetails/{orderId}/pay", new { controller = "Shop", action = "Pay" });
});
app.Run();

// settings are loaded for the current store on each request, so a saved configuration is seen by the next one
void AddSettings<T>() where T : class, ISettings, new() =>
    services.AddScoped(sp => sp.GetRequiredService<ISettingService>().LoadSetting<T>(sp.GetRequiredService<IStoreContext>().CurrentStore.Id));

// A missing key gives no entries. Entries are trimmed and blank ones dropped, so " A, ,B" gives A
// and B.
static string[] List(IServiceProvider services, string key) =>
    (services.GetRequiredService<IConfiguration>()[key] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

public partial class Program;
