using System;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using WcfSignalService;

namespace SignalServiceHost
{
    /// <summary>
    /// Serves SignalService over BasicHttpBinding at the address named in the config file.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var address = new Uri(ConfigurationManager.AppSettings["ServiceAddress"]);
            using (Open(address))
            {
                Console.WriteLine($"SignalService listens at {address}");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Each call gets a new SignalService, as BasicHttpBinding has no session.
        /// </summary>
        public static ServiceHost Open(Uri address)
        {
            var host = new ServiceHost(typeof(SignalService));
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.PerCall;
            host.AddServiceEndpoint(typeof(ISignalService), new BasicHttpBinding(), address);
            host.Open();
            return host;
        }
    }
}
