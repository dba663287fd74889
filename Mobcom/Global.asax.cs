using Mobcom.Hubs;
using System;
using System.Threading.Tasks;

namespace Mobcom
{
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Task.Run keeps the hub connection, which retries until it connects, from blocking
        /// application startup.
        /// </summary>
        protected void Application_Start(object sender, EventArgs e)
        {
            // Integração Pede+: conecta ao Menu Service e fica ouvindo as ações dos clientes
            Task.Run(() => HubCardapioPedeMais.InicializarHubAsync());
        }
    }
}
