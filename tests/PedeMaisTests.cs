/*
 * Exercises the Pede+ order flow end to end: each test builds a JSON body, sends it through
 * PedeMais.Enviar under an action name and a password, and checks either the reply text or the
 * notification name that PedeMais.Notificacao pulls out of it. Successful orders and closings are
 * then confirmed in the site database through Banco.DoSite(), and in the print files and MobCom
 * log written under Banco.Web. Some tests change shared rows or printer flags and restore them in
 * a finally block. The last test kills and restarts the Menu Service process and rewrites its pid
 * file so it can still be found afterwards.
 */
using Kcms.Solus.Comanda;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace Mobcom.Tests
{
    /// <summary>
    /// Integração Pede+: pedidos dos clientes pela face HTTP do stand-in do Menu Service, respondidos pelo MobCom.
    /// </summary>
    public class PedeMaisTests
    {
        /// <summary>
        /// Body for the table-level actions (OpenTable, GetOrderCheck, CloseTab,
        /// GetOrderCheckCompositionItems), always for company 1.
        /// </summary>
        private static string Mesa(int codigo) { return "{\"orderCheckCode\":" + codigo + ",\"companyId\":1}"; }

        /// <summary>
        /// Sends CheckAuthentication for one tab and returns only the notification name, so each
        /// case reduces to a single string comparison.
        /// </summary>
        private static string Autenticar(int codigo, bool grupo, string senha)
        {
            return PedeMais.Notificacao(PedeMais.Enviar("CheckAuthentication", "{\"orderCheckCode\":" + codigo + ",\"isGroupCheck\":" + (grupo ? "true" : "false") + "}", senha));
        }

        /// <summary>
        /// CreateOrder body with isGroupCheck fixed to true; itens is pasted raw between the
        /// brackets, so an empty string yields an empty items array.
        /// </summary>
        private static string Pedido(int codigo, string id, string itens)
        {
            return "{\"orderCheckCode\":" + codigo + ",\"isGroupCheck\":true,\"orderControlId\":\"" + id + "\",\"customerName\":\"Maria\",\"items\":[" + itens + "]}";
        }

        /// <summary>
        /// One assertion per notification the authentication can return; table 17 is accepted with
        /// a fixed password that differs between group and non-group checks.
        /// </summary>
        [Fact]
        public void CheckAuthentication_CadaNotificacao()
        {
            Assert.Equal("MenuServiceValidPassword", Autenticar(14, true, "1014"));
            Assert.Equal("MenuServiceWrongPassword", Autenticar(14, true, "1"));
            Assert.Equal("MenuServiceInvalidTable", Autenticar(110, false, "1110"));
            Assert.Equal("MenuServiceTabOnPayingState", Autenticar(8, true, "1008"));
            Assert.Equal("MenuServiceForbiddenTable", Autenticar(10, true, "1010"));
            Assert.Equal("MenuServiceValidPassword", Autenticar(17, true, "pedemaisgarcom"));
            Assert.Equal("MenuServiceValidPassword", Autenticar(17, false, "pedemaismenu"));
        }

        [Fact]
        public void CheckAuthentication_ComandaDeMesaComItensEProibida()
        {
            // Linking tab 105 to table 5 makes it a tab of a table that already has items, which
            // turns a non-group authentication into ForbiddenTable.
            Banco.DoSite().Conexao.Executar("UPDATE CMTCOMANDAS SET CODMESA = 5 WHERE CODCOMANDA = 105");

            Assert.Equal("MenuServiceForbiddenTable", Autenticar(105, false, "1005"));
        }

        [Fact]
        public void CreateOrder_GravaItensECombosComGarcomPedeMais()
        {
            // Combo ordered twice, with two fractioned flavours of 0.5 each and a sub-item whose
            // sellValue is 0.
            string combo = "{\"productBarcode\":\"C1\",\"productName\":\"Combo Pizza\",\"productTypeName\":\"Combo\",\"quantity\":2,\"sellValue\":82,\"items\":null,\"subItems\":[" +
                "{\"productBarcode\":\"1001\",\"productName\":\"Mussarela\",\"quantity\":0.5,\"sellValue\":20,\"totalValue\":20,\"isFractioned\":true}," +
                "{\"productBarcode\":\"1002\",\"productName\":\"Calabresa\",\"quantity\":0.5,\"sellValue\":21,\"totalValue\":21,\"isFractioned\":true}," +
                "{\"productBarcode\":\"X\",\"productName\":\"Borda recheada\",\"quantity\":1,\"sellValue\":0,\"totalValue\":0}]}";
            string simples = "{\"productBarcode\":\"2001\",\"quantity\":2,\"sellValue\":6,\"observation\":\"gelada\"}";

            // The order carries the plain item first and the combo second, which fixes the row
            // order checked below.
            Assert.Equal("MenuServiceOrderCreated", PedeMais.Notificacao(PedeMais.Enviar("CreateOrder", Pedido(15, "PM-15", simples + "," + combo), "1015")));

            Banco site = Banco.DoSite();
            DataTable itens = site.Conexao.AsDataset("SELECT CODBARRA, QTDE, IDMONTAGEM, ID_COMBO, NOMECOMBO, OBS, CODVENDEDOR, ID_PEDEMAIS FROM CMTCOMANDAVDA WHERE CODCOMANDA = 15 ORDER BY ID").Tables[0];
            // The combo's quantity of 2 expands into two assemblies, so its two flavours appear
            // twice; the zero-valued sub-item X gets no row of its own.
            Assert.Equal(new[] { "2001", "1001", "1002", "1001", "1002" }, itens.Rows.Cast<DataRow>().Select(r => (string)r["CODBARRA"]));
            // Every row, plain or combo, is attributed to vendor 900 and carries the
            // orderControlId, which is what the duplicate check in CreateOrder_CadaRecusa relies
            // on.
            Assert.All(itens.Rows.Cast<DataRow>(), r => { Assert.Equal(900, r["CODVENDEDOR"]); Assert.Equal("PM-15", r["ID_PEDEMAIS"]); });
            Assert.Equal("gelada", itens.Rows[0]["OBS"]);
            // Each flavour keeps its own 0.5 share in every assembly instead of being multiplied
            // by the combo quantity.
            Assert.Equal(new[] { 0.500m, 0.500m, 0.500m, 0.500m }, itens.Rows.Cast<DataRow>().Skip(1).Select(r => (decimal)r["QTDE"]));
            // IDMONTAGEM and ID_COMBO both number the assemblies: rows 1 and 2 belong to the first
            // copy of the combo, rows 3 and 4 to the second.
            Assert.Equal(new[] { 1, 1, 2, 2 }, itens.Rows.Cast<DataRow>().Skip(1).Select(r => (int)r["IDMONTAGEM"]));
            Assert.Equal(new[] { 1, 1, 2, 2 }, itens.Rows.Cast<DataRow>().Skip(1).Select(r => (int)r["ID_COMBO"]));
            // The combo name is stored upper-cased.
            Assert.Equal("COMBO PIZZA", itens.Rows[1]["NOMECOMBO"]);
            // The zero-valued sub-item's name lands in the OBS of the third row, the 1002 flavour
            // of the first assembly.
            Assert.Equal("Borda recheada", itens.Rows[2]["OBS"]);
            Assert.Equal(StatusMesa.CONSUMINDO, site.Facade.comandaBO.GetStatusComanda(15));
        }

        [Fact]
        public void CreateOrder_ComboDeUmSaborFracionadoESubitemSemValorTotal()
        {
            // A one-flavour combo whose only flavour is marked fractioned with quantity 1, plus a
            // sub-item with sellValue 4 but totalValue 0.
            string combo = "{\"productBarcode\":\"C2\",\"productName\":\"Combo Pizza\",\"productTypeName\":\"Combo\",\"quantity\":1,\"sellValue\":44,\"subItems\":[" +
                "{\"productBarcode\":\"1001\",\"productName\":\"Mussarela\",\"quantity\":1,\"sellValue\":40,\"totalValue\":40,\"isFractioned\":true}," +
                "{\"productBarcode\":\"2004\",\"productName\":\"Agua\",\"quantity\":1,\"sellValue\":4,\"totalValue\":0}]}";

            Assert.Equal("MenuServiceOrderCreated", PedeMais.Notificacao(PedeMais.Enviar("CreateOrder", Pedido(20, "PM-20", combo), "1020")));

            DataTable itens = Banco.DoSite().Conexao.AsDataset("SELECT CODBARRA, QTDE FROM CMTCOMANDAVDA WHERE CODCOMANDA = 20 ORDER BY ID").Tables[0];
            // Unlike the zero-priced sub-item above, this one has a non-zero sellValue and is
            // written as a row.
            Assert.Equal(new[] { "1001", "2004" }, itens.Rows.Cast<DataRow>().Select(r => (string)r["CODBARRA"]));
            // The single fractioned flavour is stored with its full quantity of 1, not split.
            Assert.Equal(new[] { 1m, 1m }, itens.Rows.Cast<DataRow>().Select(r => (decimal)r["QTDE"]));
        }

        [Fact]
        public void CreateOrder_CadaRecusa()
        {
            string item = "{\"productBarcode\":\"2002\",\"quantity\":1,\"sellValue\":5.5}";
            // Sending the same orderControlId twice turns the second call into DuplicateOrder.
            Assert.Equal("MenuServiceOrderCreated", PedeMais.Notificacao(PedeMais.Enviar("CreateOrder", Pedido(18, "PM-18", item), "1018")));
            Assert.Equal("MenuServiceDuplicateOrder", PedeMais.Notificacao(PedeMais.Enviar("CreateOrder", Pedido(18, "PM-18", item), "1018")));
            // An order holding only item 1005 is accepted here, whereas the web page in
            // PedidoTests refuses 1005 without its generator.
            string soAuxiliar = "{\"productBarcode\":\"1005\",\"quantity\":1,\"sellValue\":5}";
            Assert.Equal("MenuServiceOrderCreated", PedeMais.Notificacao(PedeMais.Enviar("CreateOrder", Pedido(18, "PM-18a", soAuxiliar), "1018")));
            Assert.Equal("MenuServiceDuplicateOrder", PedeMais.Notificacao(PedeMais.Enviar("CreateOrder", Pedido(18, "PM-18a", soAuxiliar), "1018")));

            // Each refusal below uses a new orderControlId, so the answer cannot come from the
            // duplicate check.
            string naoCadastrado = PedeMais.Enviar("CreateOrder", Pedido(18, "PM-18b", "{\"productBarcode\":\"7777\",\"quantity\":1,\"sellValue\":1}"), "1018");
            Assert.Equal("MenuServiceProductNotFound", PedeMais.Notificacao(naoCadastrado));
            // The reply names the unknown barcode in addition to the notification.
            Assert.Contains("7777", naoCadastrado);

            Assert.Equal("MenuServiceOrderWithoutItems", PedeMais.Notificacao(PedeMais.Enviar("CreateOrder", Pedido(18, "PM-18c", ""), "1018")));
            Assert.Equal("MenuServiceWrongPassword", PedeMais.Notificacao(PedeMais.Enviar("CreateOrder", Pedido(18, "PM-18d", item), "1")));
            Assert.Equal("MenuServiceInvalidTable", PedeMais.Notificacao(PedeMais.Enviar("CreateOrder", Pedido(110, "PM-110", item), "1110")));
            Assert.Equal("MenuServiceTabOnPayingState", PedeMais.Notificacao(PedeMais.Enviar("CreateOrder", Pedido(8, "PM-8", item), "1008")));
        }

        [Fact]
        public void GetOrderCheckCompositionItems_GeradoresDaMesaComSeusAuxiliares()
        {
            string resposta = PedeMais.Enviar("GetOrderCheckCompositionItems", Mesa(5), "1005");
            // Exact match: table 5 lists generator 1004 with its members 1005 and 1006, and
            // nothing else.
            Assert.Equal("[{\"productBarcode\":\"1004\",\"compositionMemberBarcodes\":[\"1005\",\"1006\"]}]", resposta);

            // Table 14 has no generator items, so the action answers with a notification instead
            // of a list.
            Assert.Equal("MenuServiceProductCompositionNotFound", PedeMais.Notificacao(PedeMais.Enviar("GetOrderCheckCompositionItems", Mesa(14), "1014")));
        }

        [Fact]
        public void OpenTableEGetOrderCheck_ItensTotaisECouvertDaMesa()
        {
            // Both actions must return the same summary for table 5.
            foreach (string acao in new[] { "OpenTable", "GetOrderCheck" })
            {
                string resposta = PedeMais.Enviar(acao, Mesa(5), "1005");
                // The trailing comma pins the whole number, so a value such as 1000 would not
                // match.
                Assert.Contains("\"totalValue\":100,", resposta);
                Assert.Contains("\"couvertValue\":10,", resposta);
                Assert.Contains("\"consumptionValue\":50,", resposta);
                Assert.Contains("\"lastItemTime\":\"2026-01-10T19:45:00\"", resposta);
                Assert.Contains("\"orderCheckOpeningDate\":\"2026-01-10T19:30:00\"", resposta);
                Assert.Contains("\"productName\":\"Couvert Artistico\"", resposta);
                Assert.Contains("\"productBarcode\":\"1004\",\"productName\":\"Batata Frita\"", resposta);
                Assert.Contains("\"isBlocked\":false,\"status\":0", resposta);
            }

            // Table 110 is reported as closed by OpenTable, while CheckAuthentication reports
            // InvalidTable for it.
            Assert.Equal("MenuServiceClosedTable", PedeMais.Notificacao(PedeMais.Enviar("OpenTable", Mesa(110), "pedemaismenu")));
            Assert.Equal("MenuServiceWrongPassword", PedeMais.Notificacao(PedeMais.Enviar("GetOrderCheck", Mesa(5), "1")));
        }

        [Fact]
        public void CloseTab_ContaNaImpressoraPadraoOuSemImpressora()
        {
            // Closing tab 16 prints the bill on the printer flagged as default, whose remote id is
            // 2; Single() also requires exactly one FechaMesa_16_ file.
            Assert.Equal("MenuServiceBillIssued", PedeMais.Notificacao(PedeMais.Enviar("CloseTab", Mesa(16), "1016")));
            Assert.Equal(StatusMesa.CONTA_IMPRESSA, Banco.DoSite().Facade.comandaBO.GetStatusComanda(16));
            Assert.Contains("<IdImpressoraRemota>2</IdImpressoraRemota>", File.ReadAllText(Banco.ArquivosImpressao(Banco.Web, "FechaMesa_16_").Single()));

            // Clearing the default flag on every remote printer leaves CloseTab with no printer,
            // so it answers InvalidPrinter.
            Banco.DoSite().Conexao.Executar("UPDATE CDIMP_REMOTA SET IMPRESSORA_PADRAO = 'N'");
            try
            {
                Assert.Equal("MenuServiceInvalidPrinter", PedeMais.Notificacao(PedeMais.Enviar("CloseTab", Mesa(19), "1019")));
            }
            finally
            {
                // Only printer 2 gets its flag back, restoring the state the first half of this
                // test relies on.
                Banco.DoSite().Conexao.Executar("UPDATE CDIMP_REMOTA SET IMPRESSORA_PADRAO = 'S' WHERE CODIMP_REMOTA = 2");
            }
        }

        [Fact]
        public void UpdateOrderCheckStatusENotificacao()
        {
            // Sent without a password.
            Assert.Equal("MenuServiceUpdateStatus", PedeMais.Notificacao(PedeMais.Enviar("UpdateOrderCheckStatus", "{\"orderCheckCode\":14,\"status\":1}")));

            // A random text makes the log line unique to this run.
            string texto = "Aviso " + Guid.NewGuid().ToString("N");
            // Posted straight to the service's /notification endpoint; MobCom should relay it as a
            // Hub message into its daily log.
            new HttpClient().PostAsync(PedeMais.Url + "/notification", new StringContent("{\"name\":\"Aviso\",\"description\":\"" + texto + "\"}", System.Text.Encoding.UTF8, "application/json")).Wait();
            string log = Path.Combine(Banco.Web, "Log", "MobCom_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            // Polls up to 20 times with 250 ms pauses, about 5 seconds, before the final
            // assertion.
            for (int i = 0; i < 20 && !File.ReadAllText(log).Contains(texto); i++)
                Thread.Sleep(250);
            Assert.Contains("Mensagem recebida do Hub: " + texto, File.ReadAllText(log));
        }

        [Fact]
        public void MenuServiceReiniciado_MobComReconectaEReconheceAEmpresa()
        {
            // The pid file is the only link to the running service; it is rewritten below with the
            // new process id.
            string pid = Path.Combine(Banco.Raiz, ".run", "menuservice.pid");
            // Killing the service drops MobCom's connection; the one-second pause lets the port be
            // released before restarting.
            Process.GetProcessById(int.Parse(File.ReadAllText(pid).Trim())).Kill();
            Thread.Sleep(1000);
            Process servico = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(Banco.Raiz, "stubs", "MenuService", "bin", "Debug", "net10.0", "MenuService.dll") +
                "\" --urls http://127.0.0.1:5080") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // The redirected output and error streams are drained asynchronously so a full pipe
            // cannot block the service.
            servico.BeginOutputReadLine();
            servico.BeginErrorReadLine();
            File.WriteAllText(pid, servico.Id.ToString());

            // Succeeds only if MobCom reconnects and still recognises the company after the
            // restart.
            Assert.Equal("MenuServiceValidPassword", Autenticar(14, true, "1014"));
        }
    }
}
