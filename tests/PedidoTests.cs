/*
 * Covers placing orders in two ways: through the web pages with Navegador, where items are copied
 * from the page's product list, and directly through comandaBO.EnviarPedido with Pedido and
 * PedidoItem objects built by the helpers. Results are read back from the tab tables CMTCOMANDAVDA
 * and CMTCOMANDAVDAAUX and from the print files named after the table. The page tests use the site
 * database, while the direct calls use a new Banco and its own folder.
 */
using Kcms.Class;
using Kcms.Solus.Comanda;
using MobComDataTransfer;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Mobcom.Tests
{
    /// <summary>
    /// Realizar pedido.
    /// </summary>
    public class PedidoTests
    {
        /// <summary>
        /// Quantity is a string in the same comma-decimal form the page sends, such as "0,5";
        /// montagem 0 means the item is not part of an assembly.
        /// </summary>
        public static PedidoItem Item(string codBarra, string qtde, decimal preco = 10, decimal precoWeb = 0, int montagem = 0)
        {
            return new PedidoItem() { codBarra = codBarra, qtde = qtde, descricao = "PRODUTO " + codBarra, PrecoVenda = preco, PrecoWeb = precoWeb, idMontagem = montagem, unidade = "UN", LugarMesa = 1 };
        }

        public static Pedido Pedido(int mesa, params PedidoItem[] itens)
        {
            // Every order comes from PDA 1 and waiter 1, which is why CODVENDEDOR is 1 in the page
            // test.
            return new Pedido(itens.ToList()) { idPda = 1, idGarcon = 1, mesa = mesa };
        }

        // Item como a página o monta a partir de dft_pct_cdprodutos (campos na ordem lida por cpmp_emitir_pedido).
        private static string ItemDaPagina(Navegador nav, string codBarra, string qtde, string observacao)
        {
            // Records are split on <#>, and the <;> after the barcode keeps 1001 from matching a
            // longer code that starts with it.
            string produto = nav.Valor("dft_pct_cdprodutos").Split(new[] { "<#>" }, StringSplitOptions.None).First(p => p.Contains("CODBARRA=" + codBarra + "<;>"));
            // Replaces the QTDE value up to the next field delimiter.
            produto = Regex.Replace(produto, "QTDE=[^<]*", "QTDE=" + qtde);
            // Fills the observation only where the page left it empty.
            produto = produto.Replace("OBSERVACAO=<;>", "OBSERVACAO=" + observacao + "<;>");
            // Adds the timestamp field and closes the record with <#>, so several items can be
            // concatenated.
            return produto + "DATAHORA=" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "<;><#>";
        }

        private static Navegador AbrirPedido(string mesa, string pessoas = null)
        {
            // Logs in, opens the order screen and looks up the table.
            Navegador nav = new Navegador().Entrar().Postar("cmp_btn_realizar_pedido").Postar("cmc_btn_consultar_mesa", "cmc_txt_codigo_mesa", mesa);
            // When the page asks for the number of people, the count goes into the same table-code
            // field and the same button is posted again.
            return pessoas == null ? nav : nav.Postar("cmc_btn_consultar_mesa", "cmc_txt_codigo_mesa", pessoas);
        }

        private static int QtdeItens(int mesa)
        {
            // Counts main and auxiliary rows together, so nothing written to either table goes
            // unnoticed.
            return Banco.DoSite().Conexao.SQL("SELECT (SELECT COUNT(*) FROM CMTCOMANDAVDA WHERE CODCOMANDA = " + mesa + ") + (SELECT COUNT(*) FROM CMTCOMANDAVDAAUX WHERE CODCOMANDA = " + mesa + ")").ToInt();
        }

        [Fact]
        public void RealizarPedido_GravaItensAbreMesaEEntregaXml()
        {
            Navegador nav = AbrirPedido("3");
            Assert.Equal("Informe o nº de pessoas:", nav.Texto("lblInformacao"));

            nav.Postar("cmc_btn_consultar_mesa", "cmc_txt_codigo_mesa", "2");
            Assert.Equal("dft_div_cppgg", nav.Tela);
            Assert.Equal("Mesa: 3", nav.Texto("cppgg_lbl_codmesa"));

            // The first item combines a chosen observation with typed text; both end up joined as
            // "SEM CEBOLA, sem azeitona".
            string itens = ItemDaPagina(nav, "1001", "1", "cpoi_div_obs_2_codobsprod_1<=>SEM CEBOLA<;;>digitada<=>sem azeitona") + ItemDaPagina(nav, "2001", "2", "");
            nav.Postar("cpil_btn_enviarpedido", "cppgg_var_pedido_lista_item", itens);

            Assert.Equal("Pedido realizado com sucesso!", nav.Mensagem);
            Assert.Equal("dft_div_cmp", nav.Tela);
            Banco site = Banco.DoSite();
            DataTable gravados = site.Conexao.AsDataset("SELECT CODBARRA, QTDE, PRECOVENDA, VLRTOTAL, OBS, CODVENDEDOR, IDPONTOVENDA FROM CMTCOMANDAVDA WHERE CODCOMANDA = 3 ORDER BY ID").Tables[0];
            Assert.Equal(2, gravados.Rows.Count);
            Assert.Equal("SEM CEBOLA, sem azeitona", gravados.Rows[0]["OBS"]);
            // 2001 was ordered with quantity 2, and its stored total is 12.00.
            Assert.Equal(12.00m, gravados.Rows[1]["VLRTOTAL"]);
            Assert.Equal(1, gravados.Rows[1]["CODVENDEDOR"]);
            Assert.Equal(StatusMesa.CONSUMINDO, site.Facade.comandaBO.GetStatusComanda(3));
            Assert.Equal(2, site.Facade.comandaBO.getNrPessoasComanda(3));
            // The order is also written as XML print files named Pedido_3_.
            Assert.Contains(Banco.ArquivosImpressao(Banco.Web, "Pedido_3_"), f => File.ReadAllText(f).Contains("<codBarra>1001</codBarra>"));

            // Posting the same list again still reports success, but the count stays at 2, so no
            // new rows are written.
            nav.Postar("cpil_btn_enviarpedido", "cppgg_var_pedido_lista_item", itens);
            Assert.Equal("Pedido realizado com sucesso!", nav.Mensagem);
            Assert.Equal(2, QtdeItens(3));
        }

        [Fact]
        public void RealizarPedido_AuxiliarExigeGeradorNoPedidoOuNaMesa()
        {
            Navegador nav = AbrirPedido("4", "1");
            // Only the auxiliary item 1005 on table 4: refused, and nothing is stored.
            nav.Postar("cpil_btn_enviarpedido", "cppgg_var_pedido_lista_item", ItemDaPagina(nav, "1005", "1", ""));
            Assert.Equal("PEDIDO NÃO ENVIADO, é necessário produto gerador de auxiliar!", nav.Mensagem);
            Assert.Equal(0, QtdeItens(4));

            nav = AbrirPedido("7", "1");
            // With generator 1004 in the same order, 1005 is accepted and stored in the auxiliary
            // table.
            nav.Postar("cpil_btn_enviarpedido", "cppgg_var_pedido_lista_item", ItemDaPagina(nav, "1004", "1", "") + ItemDaPagina(nav, "1005", "1", ""));
            Assert.Equal("Pedido realizado com sucesso!", nav.Mensagem);
            Assert.Equal("1005", Banco.DoSite().Conexao.SQL("SELECT CODBARRA FROM CMTCOMANDAVDAAUX WHERE CODCOMANDA = 7"));
        }

        [Fact]
        public void RealizarPedido_MesaComComandasVinculadasRecusa()
        {
            Navegador nav = AbrirPedido("10");

            // The refusal happens at table lookup, so the page stays on the table screen.
            Assert.Equal("Não é possível realizar pedidos em mesa com comandas vinculadas.", nav.Mensagem);
            Assert.Equal("dft_div_cmc", nav.Tela);
        }

        [Fact]
        public void EnviarPedido_PrecoWebLigadoEDesligado()
        {
            Banco banco = new Banco();
            string mensagem;

            // With the flag off, the first call stores the regular price of 40; after it is turned
            // on, the second stores the web price of 44.
            banco.Facade.comandaBO.EnviarPedido(Pedido(1, Item("1001", "1", 40, 44)), banco.Pasta, 1, "ANA SILVA", null, out mensagem, 1);
            banco.Facade.comandaBO.MobcomVendeProdutoPrecoWeb = true;
            banco.Facade.comandaBO.EnviarPedido(Pedido(1, Item("1001", "1", 40, 44)), banco.Pasta, 1, "ANA SILVA", null, out mensagem, 1);

            Assert.Equal(new[] { 40.00m, 44.00m }, banco.Conexao.AsDataset("SELECT PRECOVENDA FROM CMTCOMANDAVDA WHERE CODCOMANDA = 1 ORDER BY ID").Tables[0]
                .Rows.Cast<DataRow>().Select(r => (decimal)r[0]));
        }

        [Fact]
        public void EnviarPedido_MontagemGuardaIdCompartilhadoEQuantidadesDivididas()
        {
            Banco banco = new Banco();
            string mensagem;

            // The two halves share assembly id 1, while 2001 has none.
            Assert.True(banco.Facade.comandaBO.EnviarPedido(Pedido(2, Item("1001", "0,5", 40, 0, 1), Item("1002", "0,5", 42, 0, 1), Item("2001", "1")),
                banco.Pasta, 1, "ANA SILVA", null, out mensagem, 1));

            DataTable itens = banco.Conexao.AsDataset("SELECT IDMONTAGEM, QTDE, VLRTOTAL FROM CMTCOMANDAVDA WHERE CODCOMANDA = 2 ORDER BY ID").Tables[0];
            Assert.Equal(new[] { 1, 1, 0 }, itens.Rows.Cast<DataRow>().Select(r => (int)r["IDMONTAGEM"]));
            Assert.Equal(0.500m, itens.Rows[0]["QTDE"]);
            // The total of a half is its price times the split quantity: 42 × 0.5 = 21.00.
            Assert.Equal(21.00m, itens.Rows[1]["VLRTOTAL"]);
        }

        [Fact]
        public void EnviarPedido_MesaEmCobrancaRecusaComMensagem()
        {
            Banco banco = new Banco();
            string mensagem;

            // Tab 8 already has its bill issued: the call returns false with a message, and no
            // Pedido_8_ print file is written.
            Assert.False(banco.Facade.comandaBO.EnviarPedido(Pedido(8, Item("2001", "1")), banco.Pasta, 1, "ANA SILVA", null, out mensagem, 1));
            Assert.Equal("A conta da comanda 8 já foi emitida.", mensagem);
            Assert.Empty(Banco.ArquivosImpressao(banco.Pasta, "Pedido_8_"));
        }
    }
}
