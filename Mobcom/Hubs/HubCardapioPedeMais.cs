/*
 * Connects this service to a SignalR hub whose URL and company id come from the database
 * parameters, and answers the hub's remote actions: password check, order creation, composition
 * listing, check lookup, bill issuing and status acknowledgement. Every handler first calls
 * CriarFacadeBO, which relies on ConectarComBancoDados, so the static connection, parameters and
 * facade are created lazily once and then shared by all handlers. Client passwords arrive
 * Base64-encrypted and DescriptografarSenha turns them into the integer that is checked against
 * the check code before any work is done. Each request is answered only to the caller's
 * connectionId, either with a data payload or with a Notification whose Name encodes the outcome.
 * InicializarHubAsync must run first and keeps reconnecting whenever the connection closes.
 */
using Kcms.Class;
using Kcms.Database;
using Kcms.Functions;
using Kcms.Solus;
using Kcms.Solus.Param;
using Microsoft.AspNetCore.SignalR.Client;
using MobComDataTransfer;
using Mobcom.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using static Kcms.Erp.Hub.Model.MenuService;

namespace Mobcom.Hubs
{
    /// <summary>
    /// Classe responsável por inicializar o serviço do Hub voltado para Pede+ no MobCom
    /// </summary>
    public static class HubCardapioPedeMais
    {
        /// <summary>
        /// Shared by every query in the class; ConectarComBancoDados replaces it whenever it is
        /// null or reports Disconnected.
        /// </summary>
        private static DatabaseConnection _dbConnection;
        /// <summary>
        /// Built once by CriarFacadeBO and reused by all handlers; it stays null until both the
        /// database connection and the parameters are available.
        /// </summary>
        private static Kcms.Solus.Comanda.Services.Facade _facadeBO;
        /// <summary>
        /// Loaded once with the Vendas, Geral and PdvGeral groups; only reset to null when loading
        /// throws, so the next call retries.
        /// </summary>
        private static Parametros _PARAM_SOLUS;
        /// <summary>
        /// Refilled from the database on every bill request in EmitirContaPorSenha, so printer
        /// changes are seen without a restart.
        /// </summary>
        private static List<Kcms.Solus.Entity.Entities.DBSOLUS.CDIMP_REMOTA> _CDIMP_REMOTA;
        /// <summary>
        /// Cached couvert product, looked up from the Geral parameter bar code; it stays null while
        /// the lookup fails, and the next load tries again.
        /// </summary>
        private static Prod _prodCouvert;
        /// <summary>
        /// Cached consumption complement product, loaded and retried the same way as the couvert
        /// product.
        /// </summary>
        private static Prod _prodConsumacao;
        /// <summary>
        /// Sent as idGarcon on every order built from a hub request.
        /// </summary>
        private const int _codigoVendedorPedeMais = 900;
        /// <summary>
        /// Passed as the seller name both to EnviarPedido and to EmitirFechamento.
        /// </summary>
        private const string _nomeVendedorPedeMais = "PEDEMENU";
        /// <summary>
        /// <para>Método que fica ouvindo as ações recebidas do HUB no endereço informado pelo parâmetro <c>UrlServicoCardapio</c>;</para>
        /// <para>Ações recebidas: <c>CheckAuthentication</c>, <c>CreateOrder</c>, <c>GetOrderCheckCompositionItems</c>, 
        /// <c>OpenTable</c>, <c>GetOrderCheck</c>, <c>CloseTab</c> e <c>UpdateOrderCheckStatus</c>. </para>
        /// <para><b>Método assíncrono</b></para>
        /// </summary>
        public static async Task InicializarHubAsync()
        {
            // Declared before the try so every handler lambda below captures this same instance
            // and replies through it.
            HubConnection connection = null;

            // Any exception during setup is logged and the method simply returns; there is no
            // retry at this level, only inside ConnectWithRetryAsync.
            try
            {
                // default do SecurityProtocol é o Tls 1.0, para conectar no HUB precisa ser o 1.2
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                // ConectarComBancoDados must run first because it loads _PARAM_SOLUS, which the
                // next two tests read; the short-circuit keeps them from touching null parameters.
                // With an empty URL or IdEmpresa of zero or less, no handler is registered and
                // nothing is logged.
                if (ConectarComBancoDados() && !string.IsNullOrWhiteSpace(_PARAM_SOLUS.Vendas.UrlServicoCardapio) && _PARAM_SOLUS.Vendas.IdEmpresa > 0)
                {
                    connection = new HubConnectionBuilder().WithUrl(_PARAM_SOLUS.Vendas.UrlServicoCardapio).Build();
                    // The 60-second server timeout is twice the 30-second ping interval, so a
                    // single missed ping does not close the connection.
                    connection.ServerTimeout = TimeSpan.FromSeconds(60);
                    connection.KeepAliveInterval = TimeSpan.FromSeconds(30); // No cliente é necessário definir o tempo de timeout do servidor e o intervalo de ping.

                    // Esse serviço vai ser utilizado para qualquer ação do cliente com a MENU SERVICE, sendo ações de venda, fechamento de conta, atualização de itens, etc.

                    #region CheckAuthentication

                    connection.On<Order, string, string>("CheckAuthentication", async (table, connectionId, password) =>
                    {
                        // Every branch below overwrites this name, so the caller always receives
                        // some outcome.
                        string notificationName = "";
                        // Stays null except for the invalid and paying states, where the text says
                        // "Mesa" for a group check and "Comanda" otherwise.
                        string notificationDescription = null;

                        try
                        {
                            // CriarFacadeBO returns false when the database or parameters cannot
                            // be loaded; the handler then reports an internal error instead of
                            // using a null facade.
                            if (CriarFacadeBO())
                            {
                                // A password that is not valid Base64, fails to decrypt or is not
                                // numeric throws here, and the catch reports InternalError rather
                                // than WrongPassword.
                                int senhaMobcom = DescriptografarSenha(password);

                                if (_facadeBO.comandaBO.SenhaValida(table.OrderCheckCode, senhaMobcom))
                                {
                                    bool existeItem = false;
                                    bool existeComandaVinculada = false;
                                    // Two different rules: a group check is forbidden when other
                                    // checks are linked to it, while a single check is forbidden
                                    // when the table it belongs to already has items.
                                    if (table.IsGroupCheck)
                                    {
                                        existeComandaVinculada = _facadeBO.comandaBO.MesaComComandasVinculadas(table.OrderCheckCode);
                                        notificationName = existeComandaVinculada ? "MenuServiceForbiddenTable" : "";
                                    }
                                    else
                                    {
                                        var codigoDaMesa = _facadeBO.comandaBO.GetCodigoMesaByComanda(table.OrderCheckCode);
                                        existeItem = _facadeBO.comandaBO.MesaComItens(codigoDaMesa);
                                        notificationName = existeItem ? "MenuServiceForbiddenTable" : "";
                                    }

                                    // The status is looked up only when neither forbidding rule
                                    // applied; otherwise the forbidden name set above is sent as
                                    // is.
                                    if (!existeItem && !existeComandaVinculada)
                                    {
                                        var status = _facadeBO.comandaBO.GetStatusComanda(table.OrderCheckCode);
                                        if (status == Kcms.Solus.Comanda.StatusMesa.TODOS)
                                        {
                                            notificationName = "MenuServiceInvalidTable";
                                            notificationDescription = $"{(table.IsGroupCheck ? "Mesa" : "Comanda")} inválida ou bloqueada";
                                        }
                                        else if (status == Kcms.Solus.Comanda.StatusMesa.CONTA_IMPRESSA)
                                        {
                                            notificationName = "MenuServiceTabOnPayingState";
                                            notificationDescription = $"{(table.IsGroupCheck ? "Mesa" : "Comanda")} em cobrança";
                                        }
                                        else
                                        {
                                            // No description is attached to a successful check, so
                                            // the client receives a null Description.
                                            notificationName = "MenuServiceValidPassword";
                                        }
                                    }
                                }
                                else
                                {
                                    notificationName = "MenuServiceWrongPassword";
                                }
                            }
                            else
                            {
                                notificationName = "MenuServiceInternalError";
                            }
                        }
                        catch (Exception ex)
                        {
                            LogErro(ex, "Houve um erro ao chamar o método CheckAuthentication: " + ex.Message);
                            notificationName = "MenuServiceInternalError";
                        }

                        // The reply goes only to the requesting connectionId through
                        // SendNotification, for every outcome including caught exceptions.
                        var notification = new Kcms.Erp.Hub.Model.Notification() { Name = notificationName, Description = notificationDescription };
                        await connection.SendAsync("SendNotification", notification, connectionId);
                    });

                    #endregion

                    #region CreateOrder

                    connection.On<Order, string, string>("CreateOrder", async (order, connectionId, password) =>
                    {
                        // Starts empty, unlike the null used in CheckAuthentication;
                        // EmitirPedidoPorSenha fills it with the unknown bar codes when it returns
                        // MenuServiceProductNotFound.
                        string notificationName = "";
                        string notificationDescription = "";

                        try
                        {
                            if (CriarFacadeBO())
                            {
                                // Password validation, product lookup, assembly building and the
                                // send to the order system all happen inside this call; its return
                                // value is the notification name.
                                notificationName = EmitirPedidoPorSenha(order, password, out notificationDescription);
                            }
                            else
                            {
                                notificationName = "MenuServiceInternalError";
                            }
                        }
                        catch (Exception ex)
                        {
                            LogErro(ex, "Houve um erro ao chamar o método CreateOrder: " + ex.Message);
                            notificationName = "MenuServiceInternalError";
                        }

                        var notification = new Kcms.Erp.Hub.Model.Notification() { Name = notificationName, Description = notificationDescription };
                        await connection.SendAsync("SendNotification", notification, connectionId);
                    });

                    #endregion

                    #region GetOrderCheckCompositionItems

                    // Método que responde a ação "GetOrderCheckCompositionItems". Retorna a lista de produtos geradores
                    // montagem/geradores de auxiliares que estão na mesa, seja ela de uma comanda ou de um grupo de comandas. 
                    connection.On<Table, string, string>("GetOrderCheckCompositionItems", async (table, connectionId, password) =>
                    {
                        // Created here so a list object exists even when the facade cannot be
                        // created and the call below is skipped.
                        List<ProductComposition> produtosGeradoresAuxiliar = new List<ProductComposition>();

                        string notificationName = "";

                        try
                        {
                            if (CriarFacadeBO())
                            {
                                notificationName = ListarProdutosGeradorAuxiliar(table.OrderCheckCode, password, out produtosGeradoresAuxiliar);
                            }
                            else
                            {
                                notificationName = "MenuServiceInternalError";
                            }

                            // An empty name means success: the list goes out through
                            // SendOrderCheckCompositionItems and return skips the notification;
                            // any other name, including MenuServiceProductCompositionNotFound, is
                            // sent as a notification instead.
                            if (notificationName == "")
                            {
                                await connection.SendAsync("SendOrderCheckCompositionItems", produtosGeradoresAuxiliar, connectionId);
                                return;
                            }
                            else
                            {
                                var notification = new Kcms.Erp.Hub.Model.Notification() { Name = notificationName };
                                await connection.SendAsync("SendNotification", notification, connectionId);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogErro(ex, "Houve um erro ao chamar o método GetOrderCheck: " + ex.Message);
                            notificationName = "MenuServiceInternalError";

                            var notification = new Kcms.Erp.Hub.Model.Notification() { Name = notificationName };
                            await connection.SendAsync("SendNotification", notification, connectionId);
                        }
                    });

                    #endregion

                    #region OpenTable
                    // Método que responde a ação "OpenTable". Retorna as informações da mesa do cliente, seja ela de uma comanda ou de um grupo de comandas. 
                    // Obs.: Só retorna item se for aberta com a senha correta
                    connection.On<Table, string, string>("OpenTable", async (table, connectionId, password) =>
                    {
                        // Same lookup as the GetOrderCheck handler below; the two differ only in
                        // the client method that receives the result.
                        OrderCheck order = new OrderCheck();
                        string notificationName = "";
                        try
                        {
                            if (CriarFacadeBO())
                            {
                                // table.CompanyId is not checked against the configured company;
                                // it is only copied into the returned OrderCheck.
                                notificationName = ListarItensPorSenha(table.OrderCheckCode, password, table.CompanyId, out order);
                            }
                            else
                            {
                                notificationName = "MenuServiceInternalError";
                            }

                            if (notificationName == "")
                            {
                                await connection.SendAsync("SendOpenTable", order, connectionId);
                                return;
                            }
                            else
                            {
                                var notification = new Kcms.Erp.Hub.Model.Notification() { Name = notificationName };
                                await connection.SendAsync("SendNotification", notification, connectionId);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogErro(ex, "Houve um erro ao chamar o método OpenTable: " + ex.Message);
                            notificationName = "MenuServiceInternalError";

                            var notification = new Kcms.Erp.Hub.Model.Notification() { Name = notificationName };
                            await connection.SendAsync("SendNotification", notification, connectionId);
                        }
                    });

                    #endregion

                    #region GetOrderCheck
                    // Método que responde a ação "GetOrderCheck". Retorna as informações da mesa do cliente, seja ela de uma comanda ou de um grupo de comandas. 
                    // Obs.: Só retorna item se for aberta com a senha correta
                    connection.On<Table, string, string>("GetOrderCheck", async (table, connectionId, password) =>
                    {
                        OrderCheck order = new OrderCheck();

                        string notificationName = "";

                        try
                        {
                            if (CriarFacadeBO())
                            {
                                notificationName = ListarItensPorSenha(table.OrderCheckCode, password, table.CompanyId, out order);
                            }
                            else
                            {
                                notificationName = "MenuServiceInternalError";
                            }

                            if (notificationName == "")
                            {
                                // SendOrderCheck is the only difference from the OpenTable
                                // handler, which answers through SendOpenTable.
                                await connection.SendAsync("SendOrderCheck", order, connectionId);
                                return;
                            }
                            else
                            {
                                var notification = new Kcms.Erp.Hub.Model.Notification() { Name = notificationName };
                                await connection.SendAsync("SendNotification", notification, connectionId);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogErro(ex, "Houve um erro ao chamar o método GetOrderCheck: " + ex.Message);
                            notificationName = "MenuServiceInternalError";

                            var notification = new Kcms.Erp.Hub.Model.Notification() { Name = notificationName };
                            await connection.SendAsync("SendNotification", notification, connectionId);
                        }
                    });
                    #endregion

                    #region CloseTab
                    connection.On<Table, string, string>("CloseTab", async (table, connectionId, password) =>
                    {
                        string notificationName = "";
                        try
                        {
                            if (CriarFacadeBO())
                            {
                                // On success this prints the bill on the default remote printer
                                // and sets the check to status 3, which later lookups report as
                                // BillIssued.
                                notificationName = EmitirContaPorSenha(table.OrderCheckCode, password);
                            }
                            else
                            {
                                notificationName = "MenuServiceInternalError";
                            }
                        }
                        catch (Exception ex)
                        {
                            LogErro(ex, "Houve um erro ao chamar o método CloseTab: " + ex.Message);
                            notificationName = "MenuServiceInternalError";
                        }

                        // Bill replies carry no description, only the outcome name.
                        var notification = new Kcms.Erp.Hub.Model.Notification() { Name = notificationName };
                        await connection.SendAsync("SendNotification", notification, connectionId);
                    });
                    #endregion

                    // Esse serviço é despertado na configuração de aceite/rejeição dos pedidos do Pede+ no MobCom, para informar o status do
                    // pedido à MENU SERVICE.

                    #region UpdateOrderCheckStatus

                    connection.On<OrderCheckStatus, string>("UpdateOrderCheckStatus", async (orderCheckStatus, connectionId) =>
                    {
                        // Every UpdateOrderCheckStatus call is answered with the same fixed
                        // success name and text.
                        var notification = new Kcms.Erp.Hub.Model.Notification() { Name = "MenuServiceUpdateStatus", Description = "Status atualizado com sucesso!" };
                        await connection.SendAsync("SendNotification", notification, connectionId);
                    });

                    #endregion

                    // Método que escuta mensagem pública do hub enviada através de SendAsync
                    connection.On<Kcms.Erp.Hub.Model.Notification>("GetNotification", (notification) =>
                    {
                        // Public hub messages are written as plain log entries through LogErro
                        // with no exception attached.
                        LogErro(null, "Mensagem recebida do Hub: " + notification.Description);
                    });

                    connection.On<string>("GetConnected", async (connectionId) =>
                    {
                        // Answers GetConnected by announcing this installation's IdEmpresa from
                        // the sales parameters through AcknowledgeCompanyService.
                        await connection.SendAsync("AcknowledgeCompanyService", _PARAM_SOLUS.Vendas.IdEmpresa);
                    });

                    // reconecta no Hub
                    connection.Closed += async (error) =>
                    {
                        // Closed fires with or without an error; the handlers registered above
                        // stay attached to this HubConnection, so restarting it is enough and
                        // nothing is registered again.
                        LogErro(null, "A conexão com o Hub caiu e o MobCom está tentando se reconectar.");
                        await ConnectWithRetryAsync(connection);
                    };

                    // The first start also goes through the retry loop, so InicializarHubAsync
                    // does not complete until the hub has been reached once.
                    await ConnectWithRetryAsync(connection);
                }
            }
            catch (Exception ex)
            {
                LogErro(ex, "Não foi possível se conectar ao HUB: " + ex.Message);
            }
        }


        /// <summary>
        /// Método que fica se conectando ao HUB. É criado um loop até haver uma conexão com sucesso.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static async Task<bool> ConnectWithRetryAsync(HubConnection connection)
        {
            // Counts failed attempts only to throttle how often failures are logged.
            int cont = 0;
            // The loop ends only on a successful StartAsync, so the method never returns false and
            // the awaiting caller waits for as long as the hub is unreachable.
            while (true)
            {
                try
                {
                    await connection.StartAsync();
                    // Success is logged through LogErro as a message without an exception.
                    LogErro(null, "Hub Conectado!");
                    return true;
                }
                catch (Exception ex)
                {
                    // Waits 5 seconds between attempts.
                    await Task.Delay(5000);
                    cont++;

                    // Only every sixth consecutive failure is logged, roughly once per 30 seconds
                    // (6 × 5 s); attempts 1 to 5 stay silent, the 6th is logged and the counter
                    // restarts at 0.
                    if (cont % 6 == 0)
                    {
                        LogErro(ex, "Não foi possível se conectar ao HUB: " + ex.Message);
                        cont = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Método responsável por emitir o pedido por senha, e retornar as notificações de acordo com o resultado do processo.
        /// </summary>
        /// <param name="order"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private static string EmitirPedidoPorSenha(Order order, string password, out string produtosNaoCadastrados)
        {
            // Stays empty only when the check status is none of the values handled below, and the
            // caller then sends a notification with an empty name.
            string notificationName = "";
            // The out value is set before anything can fail, so callers always get a non-null
            // string.
            produtosNaoCadastrados = "";

            try
            {
                // Decryption runs inside the try, so a malformed password ends in
                // MenuServiceInternalError.
                int senhaMobcom = DescriptografarSenha(password);

                if (_facadeBO.comandaBO.SenhaValida(order.OrderCheckCode, senhaMobcom))
                {
                    // A null or empty item list is answered with MenuServiceOrderWithoutItems
                    // before any database work.
                    if (order?.Items != null && order.Items.Any())
                    {

                        // Verifica se o pedido já foi inserido no mobcom

                        if (_facadeBO.comandaBO.PedidoJaIntegrado(order.OrderControlId))
                        {
                            // An OrderControlId that was already integrated is rejected before any
                            // lookup, so resending the same order creates no new lines.
                            return "MenuServiceDuplicateOrder";
                        }

                        var status = _facadeBO.comandaBO.GetStatusComanda(order.OrderCheckCode);

                        // Orders are accepted only for checks that are consuming, empty or free.
                        if (status == Kcms.Solus.Comanda.StatusMesa.CONSUMINDO ||
                            status == Kcms.Solus.Comanda.StatusMesa.COMANDA_VAZIA ||
                            status == Kcms.Solus.Comanda.StatusMesa.LIVRE ||
                            status == Kcms.Solus.Comanda.StatusMesa.CONSUMINDO)
                        {
                            bool existeMontagem = false;
                            // Receives every line of the order in input order: one per simple
                            // item, then the members of each assembly built below.
                            List<PedidoItem> items = new List<PedidoItem>();
                            // Pesquisar todos os códigos de barras de produtos. Menos os itens dentro de montagem (eles estão na lista compositionMembers)
                            List<string> codigosDeBarras =
                                    order.Items.Where(x => x.SubItems == null || !x.SubItems.Any())
                                    .Select(x => x.ProductBarcode)
                                    .ToList();

                            // For items with subitems, only subitems with a non-zero SellValue are
                            // looked up; the parent's own bar code is not, and zero-priced
                            // subitems become observation text on the previous member instead of
                            // lines.
                            foreach (var product in order.Items.Where(x => x.SubItems != null && x.SubItems.Any()).ToList())
                            {
                                foreach (var subItem in product.SubItems.Where(x => x.SellValue != 0))
                                {
                                    codigosDeBarras.Add(subItem.ProductBarcode);
                                }
                            }

                            // Monta o select para pesquisar os dados dos produtos, baseado nos códigos de barra
                            string codBarras = string.Join("', '", codigosDeBarras.Distinct().Select(c => c?.Replace("'", "''")));
                            // The codes are inlined into an IN list after doubling single quotes
                            // and removing duplicates; for example A1, B'2 and A1 give in ('A1',
                            // 'B''2'), and a null code becomes ''.
                            string select =
                                $@"	select CODBARRA, CODPROD, DESCRICAO, PRODAUX, PRODGERAAUX, UNIDADE, EMBALAGEM, SEPARA_UNIDADES, PESAVEL 
										from CDPRODUTOS where CODBARRA in ('{codBarras}') ";


                            //Pesquisa os dados de todos os produtos informados no cupom
                            DataSet dataSetProdutos = _dbConnection.AsDataset(select);
                            // One entry per returned row; later lookups take the first entry with
                            // a matching bar code.
                            List<PesquisaProduto> pesquisaProduto = new List<PesquisaProduto>();

                            // With no table or no rows the list stays empty, and every requested
                            // code is then reported as missing below.
                            if (dataSetProdutos.Tables.Count > 0 && dataSetProdutos.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in dataSetProdutos.Tables[0].Rows)
                                {
                                    // Flag columns hold 'S' for yes; any other value, including
                                    // null, maps to false.
                                    bool temGerador = ConvertValue.ToString(row["PRODGERAAUX"]) == "S";
                                    // Once any looked-up product has PRODGERAAUX 'S' this stays
                                    // true for the rest of the loop.
                                    existeMontagem = temGerador || existeMontagem;

                                    pesquisaProduto.Add(new PesquisaProduto()
                                    {
                                        CODBARRA = ConvertValue.ToString(row["CODBARRA"]),
                                        DESCRICAO = ConvertValue.ToString(row["DESCRICAO"]),
                                        PRODAUX = ConvertValue.ToString(row["PRODAUX"]) == "S",
                                        CODPROD = ConvertValue.ToInt(row["CODPROD"]),
                                        UNIDADE = ConvertValue.ToString(row["UNIDADE"]),
                                        EMBALAGEM = ConvertValue.ToString(row["EMBALAGEM"]) == "S",
                                        SEPARA_UNIDADES = ConvertValue.ToString(row["SEPARA_UNIDADES"]) == "S",
                                        PESAVEL = ConvertValue.ToString(row["PESAVEL"]) == "S",
                                    });
                                }
                            }

                            // Verifica se algum codigo de barras informado no pedido está inválido
                            var codBarrasInexistentes = codigosDeBarras.Where(p => !pesquisaProduto.Any(x => x.CODBARRA == p)).ToList();
                            // One unknown code rejects the whole order and nothing is written.
                            // Example: codes A, B and C with only A and C in CDPRODUTOS give the
                            // description "B"; a code repeated in the order is listed once per
                            // occurrence because this list is not made distinct.
                            if (codBarrasInexistentes.Any())
                            {
                                produtosNaoCadastrados = string.Join(", ", codBarrasInexistentes);
                                return "MenuServiceProductNotFound";
                            }
                            else
                            {
                                // Seleciona o id da montagem
                                DataSet dataSetId = _dbConnection.AsDataset(
                                        "select isnull(max(IDMONTAGEM), 0) + 1  as IDMONTAGEM, " +
                                        "isnull(max(ID_COMBO), 0) + 1 as ID_COMBO from CMTCOMANDAVDA " +
                                        $" where CODCOMANDA = {order.OrderCheckCode} and STATUS = 1");

                                // The query returns max + 1 of IDMONTAGEM and ID_COMBO over this
                                // check's lines with STATUS 1, or 1 when there are none; for
                                // example a highest IDMONTAGEM of 4 makes the first new assembly
                                // 5. These stay 0 only if no row comes back.
                                int idMontagem = 0;
                                int idCombo = 0;

                                if (dataSetId.Tables.Count > 0 && dataSetId.Tables[0].Rows.Count > 0)
                                {
                                    // Both ids are incremented locally below, so new assemblies
                                    // and combos in one order get consecutive numbers starting
                                    // from these values.
                                    idMontagem = ConvertValue.ToInt(dataSetId.Tables[0].Rows[0]["IDMONTAGEM"]);
                                    idCombo = ConvertValue.ToInt(dataSetId.Tables[0].Rows[0]["ID_COMBO"]);
                                }

                                //Montagem Items.

                                foreach (Order.OrderItem item in order.Items)
                                {
                                    // An item without subitems becomes one line with the item's
                                    // own quantity, price and observation.
                                    if (item.SubItems == null || !item.SubItems.Any())
                                    {
                                        // Cannot be null here: any bar code missing from the
                                        // lookup already returned MenuServiceProductNotFound
                                        // above.
                                        var result = pesquisaProduto.Where(x => x.CODBARRA == item.ProductBarcode).FirstOrDefault();

                                        items.Add(new PedidoItem
                                        {
                                            codBarra = item.ProductBarcode,
                                            qtde = Convert.ToString(item.Quantity),
                                            PrecoVenda = Convert.ToDecimal(item.SellValue),
                                            obsAdd = item.Observation,
                                            descricao = result.DESCRICAO,
                                            ProdAux = result.PRODAUX,
                                            CodProd = result.CODPROD,
                                            unidade = result.UNIDADE,
                                            Embalagem = result.EMBALAGEM,
                                            DataHora = DateTime.Now,
                                            Pesavel = result.PESAVEL,
                                            Separa_Unidades = result.SEPARA_UNIDADES,
                                            IdPedemais = order.OrderControlId,
                                        });
                                    }
                                    else
                                    {
                                        // True when more than one unit is ordered and either the
                                        // parent product or some subitem with quantity above zero
                                        // allows splitting units; it forces one assembly per unit.
                                        bool semMontagemFracionada = false;

                                        // With a quantity of 1 or less this check is skipped and
                                        // the flag stays false.
                                        if (item.Quantity > 1)
                                        {
                                            // Verifica se o item principal contém a opção de separar unidades
                                            semMontagemFracionada = _dbConnection.SQL(
                                                $"select top 1 1 from CDPRODUTOS where CODBARRA = '{item.ProductBarcode?.Replace("'", "''")}' and SEPARA_UNIDADES = 'S'").ToBool();

                                            // Se não possui opção de separar unidades, verificar se algum subitem possui opção de separar unidades
                                            semMontagemFracionada = semMontagemFracionada ||
                                                                    item.SubItems.Any(x =>
                                                                        x.Quantity > 0 && pesquisaProduto.Any(s =>
                                                                            s.CODBARRA == x.ProductBarcode &&
                                                                            s.SEPARA_UNIDADES));
                                        }


                                        // Building a single assembly requires a type name of
                                        // "combo" or "complement" (any case) and only whole
                                        // subitem quantities; a subitem quantity of 0.5 makes this
                                        // false.
                                        bool podeMontar = (item.ProductTypeName?.ToLower() == "combo" ||
                                                           item.ProductTypeName?.ToLower() == "complement") &&
                                                          !item.SubItems.Any(q => q.Quantity % 1 != 0);

                                        // Se existir algum subitem fracionado, o item principal  vai ser adicionado uma única vez na comanda.
                                        bool addSohUmPrincipal = podeMontar && !semMontagemFracionada;
                                        // Example: a combo of quantity 3 with whole subitems and
                                        // no split flag runs once with subitem quantities
                                        // multiplied by 3; with the split flag, or another type,
                                        // it runs 3 times with the original quantities. A quantity
                                        // of 2.5 also runs 3 times, since r takes 0, 1 and 2.
                                        double qtdPrincipalMontar = addSohUmPrincipal ? 1 : item.Quantity;

                                        for (var r = 0; r < qtdPrincipalMontar; r++)
                                        {
                                            // A fresh member list per repetition, appended to the
                                            // order lines once filled.
                                            List<PedidoItem> montagem = new List<PedidoItem>();
                                            // Counts only fractioned members; they share one
                                            // idMontagem and receive split quantities afterwards.
                                            int qtdItensMontagem = 0;
                                            // Index of the last priced member in montagem, so that
                                            // following zero-priced subitems can attach their
                                            // names to it.
                                            int poscomposition = -1;

                                            foreach (Order.OrderItem subItem in item.SubItems)
                                            {
                                                // A zero-priced subitem adds its name to the
                                                // previous priced member's observation, comma
                                                // separated; for example observation "no ice"
                                                // followed by a free "lemon" gives "no ice, lemon".
                                                // A free subitem before any priced member is
                                                // dropped.
                                                if (subItem.SellValue == 0)
                                                {
                                                    if (montagem.Any() && montagem.Count == (poscomposition + 1))
                                                    {
                                                        var itemMontagem = montagem[poscomposition];
                                                        itemMontagem.obsAdd =
                                                            string.IsNullOrWhiteSpace(itemMontagem.obsAdd)
                                                                ? subItem.ProductName
                                                                : itemMontagem.obsAdd + ", " + subItem.ProductName;
                                                    }
                                                    continue;
                                                }

                                                // Not null, because priced subitems were part of the
                                                // validated lookup.
                                                var result = pesquisaProduto
                                                    .Where(x => x.CODBARRA == subItem.ProductBarcode)
                                                    .FirstOrDefault();

                                                poscomposition++;
                                                // Every priced member advances poscomposition,
                                                // keeping it equal to montagem.Count - 1 for the
                                                // zero-price rule above.
                                                qtdItensMontagem += subItem.IsFractioned ? 1 : 0;

                                                // Se o principal for pesavel, funciona como atualmente, o demais (itens não fracionados) , é somado 1. Senão , é acrescentado a quantidade informada no produto principal a todos os itens 

                                                double qtdCadaSubItem = addSohUmPrincipal && item.Quantity > 1 && !semMontagemFracionada
                                                    ? subItem.Quantity * item.Quantity
                                                    : subItem.Quantity;

                                                // Each member's quantity is the subitem quantity,
                                                // multiplied by the item quantity only when one
                                                // assembly stands for all units (subitem 2 × item 3
                                                // gives 6). Non-fractioned members get idMontagem 0,
                                                // all members share the current idCombo, and
                                                // QtdeCombo is 1 when units are split.
                                                montagem.Add(new PedidoItem()
                                                {
                                                    codBarra = subItem.ProductBarcode,
                                                    qtde = Convert.ToString(qtdCadaSubItem),
                                                    PrecoVenda = Convert.ToDecimal(subItem.SellValue),
                                                    obsAdd = subItem.Observation,
                                                    descricao = result.DESCRICAO,
                                                    ProdAux = result.PRODAUX,
                                                    CodProd = result.CODPROD,
                                                    unidade = result.UNIDADE,
                                                    Embalagem = result.EMBALAGEM,
                                                    DataHora = DateTime.Now,
                                                    idMontagem = subItem.IsFractioned ? idMontagem : 0,
                                                    Pesavel = result.PESAVEL,
                                                    Separa_Unidades = result.SEPARA_UNIDADES,
                                                    IdCombo = idCombo,
                                                    NomeCombo = Utils.NormalizeAccentedChars(item.ProductName.ToUpper()),
                                                    ObsCombo = item.Observation,
                                                    QtdeCombo = semMontagemFracionada ? 1 : Convert.ToDecimal(item.Quantity),
                                                    IdPedemais = order.OrderControlId,
                                                });
                                            }

                                            // Only assemblies with fractioned members overwrite
                                            // their quantities and consume a new idMontagem;
                                            // others leave the id for the next assembly.
                                            if (qtdItensMontagem != 0)
                                            {
                                                //seta a quantidade dos itens fracionados conforme a quantidade de itens totais
                                                int i = 1;
                                                // The switch picks each member's share of one unit
                                                // by its position i among the fractioned members, in
                                                // the order they were added.
                                                decimal qtde = 0;
                                                montagem
                                                    .Where(c => c.idMontagem == idMontagem)
                                                    .ToList()
                                                    .ForEach(x =>
                                                    {
                                                        // Shares per member count: 2 gives 0.5 each; 3 gives
                                                        // 0.333, 0.333 and 0.334 last; 4 gives 0.25; 5 gives
                                                        // 0.2; 6 gives 0.166 five times and 0.167 last; 7
                                                        // gives 0.142 six times and 0.143 last; 8 gives
                                                        // 0.125.
                                                        switch (qtdItensMontagem)
                                                        {
                                                            case 2:
                                                                // Evaluates as 1.00 / 2 = 0.5.
                                                                qtde = 100 / 100M / 2;
                                                                break;
                                                            case 3:
                                                                qtde =
                                                                    i == 3
                                                                        ? 334 / 1000M
                                                                        : 333 / 1000M;

                                                                break;
                                                            case 4:
                                                                qtde = 25 / 100M;
                                                                break;
                                                            case 5:
                                                                qtde = 2 / 10M;
                                                                break;
                                                            case 6:
                                                                qtde = i == 6 ? 167 / 1000M : 166 / 1000M;
                                                                break;
                                                            case 7:
                                                                qtde = i == 7
                                                                    ? 143 / 1000M
                                                                    : 142 / 1000M;

                                                                break;
                                                            case 8:
                                                                qtde = 125 / 1000M;
                                                                break;
                                                            default:
                                                                // Other counts use thousandths: 9 gives floor(111.1)
                                                                // = 111, so 0.111 eight times, and ceiling 112, so
                                                                // 0.112 for the ninth; a single fractioned member
                                                                // gets ceiling(1000) / 1000 = 1.
                                                                qtde = (i == qtdItensMontagem
                                                                           ? Math.Ceiling(1000M / qtdItensMontagem)
                                                                           : Math.Floor(1000M / qtdItensMontagem)) / 1000;
                                                                break;
                                                        }

                                                        x.qtde = ConvertValue.ToString(qtde);
                                                        i++;
                                                    });

                                                // Incrementa o Id da montagem
                                                idMontagem++;
                                            }

                                            // Incrementa o Id do Combo
                                            idCombo++;
                                            // idCombo advanced on every repetition, so an item
                                            // repeated per unit gives each copy its own combo id;
                                            // quantity 3 split per unit uses three consecutive
                                            // ids.
                                            items.AddRange(montagem);
                                        }
                                    }
                                }

                                // Codigo de referencia da mesa no MOBCOM
                                var codigoMesaMobCom = _facadeBO.comandaBO.GetCodigoMesaByComanda(order.OrderCheckCode);

                                // Monta o objeto de pedido que será passado para o MOBCOM
                                var pedido = new Pedido()
                                {
                                    idPda = 1,
                                    idGarcon = _codigoVendedorPedeMais,
                                    mesa = order.OrderCheckCode,
                                    mesaImp = codigoMesaMobCom,
                                    nrPessoas = 1,
                                    items = items,
                                    nomeCliente = order.CustomerName
                                };

                                // The order is sent with PDA 1, one person, the fixed seller code,
                                // the check code as mesa, the table code looked up from the check
                                // as mesaImp and the customer name from the request.
                                bool sucessoEnvio = false;
                                try
                                {
                                    // Gets the application base directory; the catch message
                                    // points to folder permissions for saving XML files there.
                                    sucessoEnvio = _facadeBO.comandaBO.EnviarPedido(
                                        pedido,
                                        AppDomain.CurrentDomain.BaseDirectory,
                                        pedido.idPda,
                                        _nomeVendedorPedeMais,
                                        null,
                                        out string Mensagem,
                                        pedido.nrPessoas);
                                }
                                catch (Exception ex)
                                {
                                    LogErro(ex, "Houve um erro ao enviar o pedido para o CMT.\nVerificar se as permissões da pasta '" + AppDomain.CurrentDomain.BaseDirectory + "' permite que seja salvo XMLs. " + "\nEx:" + ex.Message);
                                }
                                finally
                                {
                                    // Runs whether or not EnviarPedido threw: true gives
                                    // MenuServiceOrderCreated, false or an exception gives
                                    // MenuServiceInternalError, and the exception is logged and
                                    // not rethrown.
                                    notificationName = sucessoEnvio ? "MenuServiceOrderCreated" : "MenuServiceInternalError";
                                }
                            }
                        }
                        else if (status == Kcms.Solus.Comanda.StatusMesa.TODOS)
                        {
                            // Reached only when the status was not in the accepted set.
                            notificationName = "MenuServiceInvalidTable";
                        }
                        else if (status == Kcms.Solus.Comanda.StatusMesa.CONTA_IMPRESSA)
                        {
                            notificationName = "MenuServiceTabOnPayingState";
                        }
                    }
                    else
                    {
                        notificationName = "MenuServiceOrderWithoutItems";
                    }
                }
                else
                {
                    notificationName = "MenuServiceWrongPassword";
                }
            }
            catch (Exception ex)
            {
                LogErro(ex, "Houve um erro interno no método EmitirPedidoPorSenha: " + ex.Message);
                notificationName = "MenuServiceInternalError";
            }

            return notificationName;
        }

        /// <summary>
        /// One CDPRODUTOS row per bar code, with 'S' flags already converted to bool, used to fill
        /// the PedidoItem fields.
        /// </summary>
        private class PesquisaProduto
        {
            public string CODBARRA { get; set; }
            public int CODPROD { get; set; }
            public string DESCRICAO { get; set; }
            public bool PRODAUX { get; set; }
            public string PRODGERAAUX { get; set; }
            public string UNIDADE { get; set; }
            public bool EMBALAGEM { get; set; }
            public bool SEPARA_UNIDADES { get; set; }
            public bool PESAVEL { get; set; }
        }

        /// <summary>
        /// Método responsável por listar os códigos de barra dos produtos que são geradores ou auxiliares de montagem
        /// </summary>
        /// <param name="mesa">Mesa do cliente</param>
        /// <param name="password">Senha do cliente</param>
        /// <param name="produtosGeradoresAuxiliar">Retorna os códigos de barra dos produtos, caso haja algum</param>
        /// <returns>Retorna o nome da notificação</returns>
        private static string ListarProdutosGeradorAuxiliar(
                                int mesa,
                                string password,
                                out List<ProductComposition> produtosGeradoresAuxiliar)
        {
            // Empty means success; callers use that to decide between sending the list and sending
            // a notification.
            string notificationName = "";
            // The out list is always non-null, even when the password fails or an exception
            // occurs.
            produtosGeradoresAuxiliar = new List<ProductComposition>();

            try
            {
                int senhaMobcom = DescriptografarSenha(password);

                if (_facadeBO.comandaBO.SenhaValida(mesa, senhaMobcom))
                {
                    var status = _facadeBO.comandaBO.GetStatusComanda(mesa);

                    // Lists generator and auxiliary bar code pairs for this check's lines with
                    // STATUS 1 or 3 whose product has PRODGERAAUX 'S'; ordering by the generator
                    // column keeps each generator's rows together, which the grouping loop below
                    // depends on.
                    string select =
                        $@"	select a.CODBARRA_GERADOR, a.CODBARRA_AUXILIAR from CMTCOMANDAVDA as c 
	join CDPRODUTOS as p on p.CODBARRA = c.CODBARRA
						   	join CDAUXILIAR as a on a.CODBARRA_GERADOR = c.CODBARRA
				   " +
                        $@"	where CODCOMANDA = {mesa} and STATUS in (1, 3) and p.PRODGERAAUX = 'S'" +
                        $@"  order by 1 ";

                    DataSet dataSetProdutosGeradoresAuxiliar = _dbConnection.AsDataset(select);

                    if (dataSetProdutosGeradoresAuxiliar.Tables.Count > 0 && dataSetProdutosGeradoresAuxiliar.Tables[0].Rows.Count > 0)
                    {
                        // Collects the auxiliary codes of the generator currently being grouped.
                        List<string> memberList = new List<string>();
                        int indice = 0;
                        // Seeds one empty entry so index 0 exists before the first row is read.
                        produtosGeradoresAuxiliar.Add(new ProductComposition());
                        foreach (DataRow row in dataSetProdutosGeradoresAuxiliar.Tables[0].Rows)
                        {
                            string codigoGerador = ConvertValue.ToString(row["CODBARRA_GERADOR"]);
                            // Only the first row finds the seed without a bar code and fills it.
                            if (produtosGeradoresAuxiliar[indice].ProductBarcode == null)
                            {
                                produtosGeradoresAuxiliar[indice].ProductBarcode = codigoGerador;
                            }

                            // A new generator closes the current group with a copy of its members
                            // and opens a new entry. Example: rows (G1,A), (G1,B), (G2,C) give G1
                            // with A and B, then G2 with C.
                            if (codigoGerador != produtosGeradoresAuxiliar[indice].ProductBarcode)
                            {
                                produtosGeradoresAuxiliar[indice].CompositionMemberBarcodes = memberList.ToList();
                                produtosGeradoresAuxiliar.Add(new ProductComposition());
                                indice++;
                                produtosGeradoresAuxiliar[indice].ProductBarcode = codigoGerador;
                                memberList = new List<string>();
                            }

                            memberList.Add(ConvertValue.ToString(row["CODBARRA_AUXILIAR"]));
                        }
                        // The last group is closed after the loop, because no later row triggers
                        // the change above.
                        if (memberList.Any())
                        {
                            produtosGeradoresAuxiliar[indice].CompositionMemberBarcodes = memberList.ToList();
                        }
                    }
                    // Thanks to the seed, the list is empty only when the query returned no rows.
                    if (!produtosGeradoresAuxiliar.Any())
                    {
                        notificationName = "MenuServiceProductCompositionNotFound";
                    }
                }
                else
                {
                    notificationName = "MenuServiceWrongPassword";
                }
            }
            catch (Exception ex)
            {
                LogErro(ex, "Houve um erro interno no método ListarProdutosGeradorAuxiliar: " + ex.Message);
                notificationName = "MenuServiceInternalError";
            }

            return notificationName;
        }

        /// <summary>
        /// Método responsável por listar todos os itens da mesa e retornar uma lista de itens aos clientes
        /// </summary>
        /// <param name="mesa">código da mesa</param>
        /// <param name="password">senha do cliente</param>
        /// <param name="companyId">código da empresa</param>
        /// <param name="order">itens da mesa</param>
        /// <returns>Retorna o resultado da pesquisa</returns>
        private static string ListarItensPorSenha(int mesa, string password, int companyId, out OrderCheck order)
        {
            // Used as the quantity 1 of the synthetic couvert and consumption lines.
            int contador = 1;
            // This minimal check with an empty item list is what the caller receives on every
            // failure path; on success it is replaced further down.
            order = new OrderCheck()
            {
                CompanyId = companyId,
                OrderCheckCode = mesa,
                Items = new List<OrderCheck.OrderCheckItem>()
            };

            // Runs before the try because it catches and logs its own errors; the couvert and
            // consumption products may therefore still be null below.
            CarregarProdutosCovertConsumacao();

            string notificationName = "";

            try
            {
                int senhaMobcom = DescriptografarSenha(password);

                if (_facadeBO.comandaBO.SenhaValida(mesa, senhaMobcom))
                {
                    var status = _facadeBO.comandaBO.GetStatusComanda(order.OrderCheckCode);

                    // Unlike order creation, a check whose bill is already printed can still be
                    // viewed; any other status gives MenuServiceClosedTable.
                    if (status == Kcms.Solus.Comanda.StatusMesa.CONSUMINDO ||
                        status == Kcms.Solus.Comanda.StatusMesa.COMANDA_VAZIA ||
                        status == Kcms.Solus.Comanda.StatusMesa.LIVRE ||
                        status == Kcms.Solus.Comanda.StatusMesa.CONTA_IMPRESSA)
                    {
                        List<Kcms.Solus.Entity.Entities.DBSOLUS.CMTCOMANDAVDA> itens = new List<Kcms.Solus.Entity.Entities.DBSOLUS.CMTCOMANDAVDA>();
                        List<Kcms.Solus.Entity.Entities.DBSOLUS.CMTCOMANDAVDAAUX> auxiliares = new List<Kcms.Solus.Entity.Entities.DBSOLUS.CMTCOMANDAVDAAUX>();

                        // Statuses 1 and 3 match the ones used by the composition query.
                        List<int> status_comandas = new List<int>() { 1, 3 };
                        _facadeBO.comandaBO.GetItemsByCODCOMANDAandSTATUSandSenha(mesa, status_comandas, senhaMobcom, out itens, out auxiliares, false);

                        // Sum of line totals without the couvert and consumption complement bar
                        // codes, with null totals counted as zero; lines of 30.00, 20.00 and a
                        // couvert line of 10.00 give 50.00.
                        decimal vlTotalItens = 0;

                        // itens somados a comanda
                        foreach (var item in itens)
                        {
                            if (item.CODBARRA != _PARAM_SOLUS.Geral.CodBarraProdComplemCouvert &&
                                item.CODBARRA != _PARAM_SOLUS.Geral.CodBarraProdComplementaConsumacao)
                            {
                                vlTotalItens = vlTotalItens + (item.VLRTOTAL.HasValue ? item.VLRTOTAL.Value : decimal.Zero);
                            }
                        }

                        // Built from the PdvGeral consumption and couvert flags plus the items
                        // total; calcularConsumacaoCouvert then fills the calculated and
                        // registered values read below.
                        var calculoValores = new Kcms.Solus.Comanda.ML.mdValoresCalculo(
                                                        _PARAM_SOLUS.PdvGeral.UsaConsumacao,
                                                        _PARAM_SOLUS.PdvGeral.IncluirCouvertConsumacao,
                                                        mesa,
                                                        vlTotalItens);

                        _facadeBO.comandaBO.calcularConsumacaoCouvert(calculoValores);

                        // adiciona o item que representa o couvert artistico
                        if (calculoValores.vlrCouvertCalculado > decimal.Zero && _prodCouvert != null && calculoValores.pagaCouvert)
                        {
                            // Added only when a positive couvert was calculated, the couvert
                            // product is loaded and the check pays couvert; inserting at index 0
                            // puts it first in the list.
                            Kcms.Solus.Entity.Entities.DBSOLUS.CMTCOMANDAVDA item = new Kcms.Solus.Entity.Entities.DBSOLUS.CMTCOMANDAVDA();
                            item.DESCRNF = _prodCouvert.DescricaoPDV;
                            item.QTDE = contador;
                            item.UNIDADE = _prodCouvert.Unidade;
                            item.CODBARRA = _prodCouvert.CodBarra;
                            item.HORA = DateTime.Now.TimeOfDay;
                            item.ID = -99; // ID único para o couvert
                            itens.Insert(0, item);
                            // Setting the prices after Insert still reaches the listed line, since
                            // the list holds this same object.
                            item.PRECOVENDA = calculoValores.vlrCouvertCalculado;
                            item.VLRTOTAL = calculoValores.vlrCouvertCalculado;
                        }

                        // adiciona o item que representa a consumação
                        if (calculoValores.vlrConsumacaoCalculado > decimal.Zero && _prodConsumacao != null)
                        {
                            // Has no pagaCouvert-style condition; inserted at index 0 after the
                            // couvert, so when both exist consumption comes first, and both lines
                            // carry ID -99.
                            Kcms.Solus.Entity.Entities.DBSOLUS.CMTCOMANDAVDA item = new Kcms.Solus.Entity.Entities.DBSOLUS.CMTCOMANDAVDA();
                            item.DESCRNF = _prodConsumacao.DescricaoPDV;
                            item.QTDE = contador;
                            item.UNIDADE = _prodConsumacao.Unidade;
                            item.CODBARRA = _prodConsumacao.CodBarra;
                            item.HORA = DateTime.Now.TimeOfDay;
                            item.ID = -99;
                            itens.Insert(0, item);
                            item.PRECOVENDA = calculoValores.vlrConsumacaoCalculado;
                            item.VLRTOTAL = calculoValores.vlrConsumacaoCalculado;
                        }

                        // Validates the password and queries again; only the list is used here and
                        // the returned notification name is discarded.
                        ListarProdutosGeradorAuxiliar(mesa, password, out List<ProductComposition> produtosGeradoresAuxiliar);

                        List<OrderCheck.OrderCheckItem> orderCheckItem = new List<OrderCheck.OrderCheckItem>();

                        foreach (var item in itens)
                        {
                            // A line whose bar code is a generator is marked as a composition
                            // member and gets its auxiliary codes, each with MaxQuantity null.
                            var produto = produtosGeradoresAuxiliar.Where(x => x.ProductBarcode == item.CODBARRA).FirstOrDefault();
                            orderCheckItem.Add(new OrderCheck.OrderCheckItem
                            {
                                ProductBarcode = item.CODBARRA,
                                Quantity = Convert.ToDouble(item.QTDE),
                                SellValue = Convert.ToDouble(item.PRECOVENDA),
                                TotalValue = Convert.ToDouble(item.VLRTOTAL),
                                ProductName = item.DESCRNF.FormatName(),
                                IsCancelled = false, // todos os itens da comanda
                                ProductIsCompositionMember = produto != null,
                                ProductCompositionMembers = produto?.CompositionMemberBarcodes?.Select(p => new OrderCheck.ProductCompositionMember()
                                {
                                    MaxQuantity = null,
                                    ProductBarcode = p
                                }).ToList()
                            });
                        }
                        // Joins the check to its sales lines and keeps one row, the one with the
                        // latest item time (column 6), for limit, status, entry time, enabled flag
                        // and stay time; through the left join a check with no lines still returns
                        // one row.
                        string select =
                     $@"	select top 1 VLRLIMITE, c.STATUS, DHENTRADA_PORTARIA 
		, HABILITADO, v.HRPERMANENCIA,
      (CAST(DATA as DATETIME) + CAST(HORA as DATETIME)) as LastItemTime 
	from CMTCOMANDAS as c left join CMTCOMANDAVDA as v 
	on v.CODCOMANDA = c.CODCOMANDA " +
                     $" where c.CODCOMANDA = {mesa} order by 6 desc";

                        DataSet dataSetVlrLimiteComanda = _dbConnection.AsDataset(select);

                        if (dataSetVlrLimiteComanda.Tables.Count > 0 && dataSetVlrLimiteComanda.Tables[0].Rows.Count > 0)
                        {
                            // TotalValue sums every listed line, including the synthetic couvert
                            // and consumption lines that vlTotalItens left out. STATUS 3 maps to
                            // BillIssued and anything else to NotBilleIssued; HABILITADO other
                            // than 'S' marks the check as blocked.
                            order = new OrderCheck()
                            {
                                CompanyId = companyId,
                                OrderCheckCode = mesa,
                                LimitValue = Convert.ToDouble(ConvertValue.ToDecimal(dataSetVlrLimiteComanda.Tables[0].Rows[0]["VLRLIMITE"])),
                                CouvertValue = Convert.ToDouble(calculoValores.vlrCouvertCadastrado),
                                ConsumptionValue = Convert.ToDouble(calculoValores.vlrConsumacaoCadastrado),
                                TotalValue = orderCheckItem.Sum(x => x.TotalValue),
                                TimeOfStay = ConvertValue.ToString(dataSetVlrLimiteComanda.Tables[0].Rows[0]["HRPERMANENCIA"]),
                                OrderCheckOpeningDate = ConvertValue.ToDateTime(dataSetVlrLimiteComanda.Tables[0].Rows[0]["DHENTRADA_PORTARIA"]),
                                LastItemTime = ConvertValue.ToDateTime(dataSetVlrLimiteComanda.Tables[0].Rows[0]["LastItemTime"]),
                                LimitReleased = false,
                                IsBlocked = ConvertValue.ToString(dataSetVlrLimiteComanda.Tables[0].Rows[0]["HABILITADO"]) != "S",
                                Items = orderCheckItem,
                                Status = ConvertValue.ToInt(dataSetVlrLimiteComanda.Tables[0].Rows[0]["STATUS"]) == 3
                                        ? OrderCheckStatusType.BillIssued : OrderCheckStatusType.NotBilleIssued
                            };
                        }
                        else
                        {
                            // No row for the check code gives an internal error, and the caller
                            // receives the minimal check built at the start.
                            notificationName = "MenuServiceInternalError";
                        }
                    }
                    else
                    {
                        notificationName = "MenuServiceClosedTable";
                    }
                }
                else
                {
                    notificationName = "MenuServiceWrongPassword";
                }
            }
            catch (Exception ex)
            {
                LogErro(ex, "Houve um erro interno no método ListarItensPorSenha: " + ex.Message);
                notificationName = "MenuServiceInternalError";
            }

            return notificationName;
        }

        /// <summary>
        /// Método responsável por emitir o fechamento de conta por senha
        /// </summary>
        /// <param name="mesa">código da mesa</param>
        /// <param name="password">senha do cliente</param>
        /// <returns>Retorna o resultado do processamento</returns>
        private static string EmitirContaPorSenha(int mesa, string password)
        {
            string notificationName = "";

            try
            {
                int senhaMobcom = DescriptografarSenha(password);

                if (_facadeBO.comandaBO.SenhaValida(mesa, senhaMobcom))
                {
                    // Reloaded on every call and also kept in the static field.
                    _CDIMP_REMOTA = _facadeBO.comandaBO.GetCDIMP_REMOTA();
                    // The first printer flagged 'S' is used; without one the request fails with
                    // MenuServiceInvalidPrinter.
                    var impressoraPadrao = _CDIMP_REMOTA.FirstOrDefault(imp => imp.IMPRESSORA_PADRAO == "S");

                    if (impressoraPadrao != null)
                    {
                        _Impressora printer = new _Impressora(impressoraPadrao.DESCRICAO, impressoraPadrao.PORTA, impressoraPadrao.CODIMP_REMOTA, impressoraPadrao.INTERPRETADOR);

                        // Status 3 is set only after EmitirFechamento reports success, so a failed
                        // print leaves the check status unchanged.
                        if (_facadeBO.comandaBO.EmitirFechamento(1, mesa, printer, 1, _nomeVendedorPedeMais, Kcms.Solus.Comanda.enmTipoImpressao.eCondensadoFinal))
                        {
                            _facadeBO.comandaBO.setarStatusComanda(mesa, 3);
                            notificationName = "MenuServiceBillIssued";
                        }
                        else
                        {
                            notificationName = "MenuServiceInternalError";
                        }
                    }
                    else
                    {
                        notificationName = "MenuServiceInvalidPrinter";
                    }
                }
                else
                {
                    notificationName = "MenuServiceWrongPassword";
                }
            }
            catch (Exception ex)
            {
                LogErro(ex, "Houve um erro interno no método EmitirContaPorSenha: " + ex.Message);
                notificationName = "MenuServiceInternalError";
            }

            return notificationName;
        }

        /// <summary>
        /// Método responsável por realizar os logs de erros gerados na integração
        /// </summary>
        /// <param name="ex">erro gerado na exception</param>
        /// <param name="mensagem">mensagem a ser registrada</param>
        private static void LogErro(Exception ex, string mensagem)
        {
            // Any exception while logging, including a failure to create the facade, is swallowed,
            // so a log call never throws into a handler.
            try
            {
                // When the facade already exists, creation is skipped and the flag stays true.
                bool criou = true;
                if (_facadeBO == null)
                {
                    // Logging can create the database connection and facade itself; if that fails
                    // the message is silently dropped.
                    criou = CriarFacadeBO();
                }

                if (_facadeBO != null && criou)
                {
                    if (ex != null)
                    {
                        _facadeBO.comandaBO.log.Save(mensagem, ex);
                    }
                    else
                    {
                        _facadeBO.comandaBO.log.Save(mensagem);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Carrega os produtos complementares de consumação e de couvert.
        /// </summary>
        private static void CarregarProdutosCovertConsumacao()
        {
            try
            {
                // These helpers are built on every call, even when both products are already
                // cached.
                dbUtils _dbUtils = new dbUtils(_dbConnection);
                FindProd _FindProd = new FindProd(_dbConnection, _dbUtils);

                // carrega o produto referente ao complemento de consumação
                if (_prodConsumacao == null &&
                    !string.IsNullOrEmpty(_PARAM_SOLUS.Geral.CodBarraProdComplementaConsumacao))
                {
                    // Each product is looked up only while its cache is null and its parameter bar
                    // code is not empty; a failed lookup leaves null, so the next call tries
                    // again.
                    Prod prod = new Prod();
                    if (!_FindProd.BuscaProduto(ref prod, _PARAM_SOLUS.Geral.CodBarraProdComplementaConsumacao))
                    {
                        _prodConsumacao = null;
                    }
                    else
                    {
                        _prodConsumacao = new Prod();
                        // The cache holds a new Prod filled by Assign, not the instance used for
                        // the lookup.
                        _prodConsumacao.Assign(prod);
                    }
                }

                // carrega o produto referente ao complemento do couvert
                if (_prodCouvert == null &&
                    !string.IsNullOrEmpty(_PARAM_SOLUS.Geral.CodBarraProdComplemCouvert))
                {
                    Prod prod = new Prod();
                    if (!_FindProd.BuscaProduto(ref prod, _PARAM_SOLUS.Geral.CodBarraProdComplemCouvert))
                    {
                        _prodCouvert = null;
                    }
                    else
                    {
                        _prodCouvert = new Prod();
                        _prodCouvert.Assign(prod);
                    }
                }
            }
            catch (Exception ex)
            {
                LogErro(ex, "Houve um erro interno no método CarregarProdutosCovertConsumacao: " + ex.Message);
            }
        }

        /// <summary>
        /// Descriptografa a senha do cliente
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private static int DescriptografarSenha(string password)
        {
            // Key and IV are the UTF-8 bytes of two settings strings; their lengths must fit AES
            // (key 16, 24 or 32 bytes, IV 16 bytes), or setting them below throws.
            var key = Encoding.UTF8.GetBytes(Settings.Default.KcmsSecretKey);
            var iv = Encoding.UTF8.GetBytes(Settings.Default.KcmsIv);
            // Throws FormatException for text that is not Base64; every caller maps exceptions to
            // MenuServiceInternalError.
            byte[] encBytes = Convert.FromBase64String(password);

            string text;
            using (RijndaelManaged sa = new RijndaelManaged())
            {
                // AES in CBC mode with PKCS7 padding; a wrong key or corrupted data usually fails
                // at padding removal while reading.
                sa.Mode = CipherMode.CBC;
                sa.Padding = PaddingMode.PKCS7;
                sa.FeedbackSize = 128;
                sa.Key = key;
                sa.IV = iv;

                // The decrypted bytes are read back as text using StreamReader's default UTF-8
                // decoding.
                ICryptoTransform decryptor = sa.CreateDecryptor(sa.Key, sa.IV);
                using (var msDecrypt = new MemoryStream(encBytes))
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {
                            text = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            // A decrypted text equal to one of these two strings is not converted to a number.
            List<string> passAccept = new List<string>
            {
                "pedemaisgarcom", "pedemaismenu"
            };

            // Listed texts give -1, empty text gives 0 and anything else goes through
            // Convert.ToInt32; "1234" gives 1234, while non-numeric or out-of-range text throws.
            var password_int = -1;
            if (!passAccept.Contains(text))
            {
                password_int = Convert.ToInt32(text == "" ? "0" : text);
            }
            return password_int;
        }

        /// <summary>
        /// Faz a validação e instanciação do objeto facade do BO.
        /// </summary>
        private static bool CriarFacadeBO()
        {
            try
            {
                // Created only once; later calls return true without touching the database. If the
                // connection fails, the field stays null and the next call retries.
                if (_facadeBO == null && ConectarComBancoDados())
                {
                    _facadeBO = new Kcms.Solus.Comanda.Services.Facade(_dbConnection, _PARAM_SOLUS);
                    // The log is configured right after creation so that LogErro can save messages
                    // through this facade.
                    _facadeBO.comandaBO.ConfiguraLog(AppDomain.CurrentDomain.BaseDirectory);
                }

                return _facadeBO != null;
            }
            catch { }

            // Any exception while creating the facade results in false, and handlers then answer
            // MenuServiceInternalError.
            return false;
        }

        /// <summary>
        /// Método responsável por validar ou criar a conexão, e também carregar os parâmetros de venda e geral do Solus.
        /// </summary>
        private static bool ConectarComBancoDados()
        {
            try
            {
                // An existing connection in any state other than Disconnected is reused as is.
                if (_dbConnection == null || _dbConnection.Status == Kcms.Database.enmDatabaseStatus.Disconnected)
                {
                    _dbConnection = new DatabaseConnection("SqlServer", Settings.Default.DataBaseName, Settings.Default.DataBaseServer, Settings.Default.DataBaseUser, Settings.Default.DataBasePassword);
                    if (_dbConnection == null || _dbConnection.Status == Kcms.Database.enmDatabaseStatus.Disconnected)
                    {
                        return false;
                    }
                }

                // Parameters are loaded once and never reloaded while the process runs, so later
                // database changes to them are not seen.
                if (_PARAM_SOLUS == null)
                {
                    _PARAM_SOLUS = new Parametros(_dbConnection);
                    _PARAM_SOLUS.Vendas.Open();
                    _PARAM_SOLUS.Geral.Open();
                    _PARAM_SOLUS.PdvGeral.Open();
                }

                // Parameters that threw while opening are discarded by the catch below, so a later
                // call loads them again from scratch.
                return _PARAM_SOLUS != null;
            }
            catch
            {
                // parâmetros abertos pela metade não ficam guardados
                _PARAM_SOLUS = null;
            }

            return false;
        }

        private static string FormatName(this string name)
        {
            // Lowercases the name, title-cases it with en-US rules, then lowercases the listed
            // connectives only when they have spaces on both sides; "PORCAO DE BATATA" becomes
            // "Porcao de Batata", while a connective at the start or end keeps its capital.
            TextInfo countryInfo = new CultureInfo("en-US", false).TextInfo;
            name = countryInfo.ToTitleCase(name.ToLower());
            name = name.Replace(" Da ", " da ");
            name = name.Replace(" Do ", " do ");
            name = name.Replace(" De ", " de ");
            name = name.Replace(" Na ", " na ");
            name = name.Replace(" No ", " no ");
            name = name.Replace(" Em ", " em ");
            name = name.Replace("Ifood", "iFood");
            return name;
        }
    }
}
