using System;
using System.Threading.Tasks;

namespace RayanPay.Gateway
{
    /// <summary>
    /// Starts the RayanPay gateway stand-in with the merchant account it accepts:
    ///   dotnet run --project stubs/RayanPay -- CLIENT_ID USER_NAME PASSWORD [PORT]
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: CLIENT_ID USER_NAME PASSWORD [PORT]");
                return 2;
            }

            await using var gateway = new RayanPayGateway(args.Length > 3 ? int.Parse(args[3]) : 5081,
                new RayanPayGateway.Account(args[0], args[1], args[2]));
            await gateway.StartAsync();
            Console.WriteLine($"RayanPay gateway stand-in listening on {gateway.Url}");
            await gateway.WaitForShutdownAsync();
            return 0;
        }
    }
}
