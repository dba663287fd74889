/*
 * Looking up a table and the table map, partly through the running page and partly through
 * comandaBO. Page tests log in, open the lookup, then post the code on the keypad. Expected values
 * come from the sample data, and the map counts are checked against the same comandaBO queries run
 * on the site database.
 */
using Kcms.Solus.Comanda;
using Kcms.Solus.Comanda.ML;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Mobcom.Tests
{
    /// <summary>
    /// Consultar mesa e mapa de mesas.
    /// </summary>
    public class ConsultaTests
    {
        private static Navegador Consultar(string codigo)
        {
            // Logs in, opens the lookup keypad and posts the code in one chain; the last response
            // decides Tela and Mensagem.
            return new Navegador().Entrar().Postar("cmp_btn_consultar_mesa").Postar("cmc_btn_consultar_mesa", "cmc_txt_codigo_mesa", codigo);
        }

        private static string[] Itens(Navegador nav)
        {
            // Cuts Html between the ContainerItens and ContainerItensAuxiliares id markers and
            // returns the text of each product button in page order. Both markers must be present
            // and in that order.
            return Regex.Matches(nav.Html.Substring(nav.Html.IndexOf("id=\"ContainerItens\""), nav.Html.IndexOf("id=\"ContainerItensAuxiliares\"") - nav.Html.IndexOf("id=\"ContainerItens\"")), "<button[^>]*class=\"(MobileMenuButtonProduto\\w*)\"[^>]*>([^<]*)</button>")
                .Cast<Match>().Select(m => m.Groups[2].Value).ToArray();
        }

        [Fact]
        public void ConsultarMesa_MostraItensCouvertConsumacaoDescontoETotal()
        {
            Navegador nav = Consultar("5");

            Assert.Equal("dft_div_cim", nav.Tela);
            Assert.Equal("Itens: 6", nav.Texto("QtdeItens"));
            Assert.Equal("Subtotal: 77,00", nav.Texto("lblSubTotal"));
            Assert.Equal("Desconto: 5,00", nav.Texto("lblDesc"));
            Assert.Equal("Couvert: 20,00", nav.Texto("lblCouvert"));
            Assert.Equal("Consum.: 3,00", nav.Texto("lblConsumacao"));
            // 95 is 77 subtotal minus 5 discount plus 20 couvert plus 3 consumption.
            Assert.Equal("Total: 95,00", nav.Texto("lblValorTotal"));
            Assert.Equal("Senha: 1005", nav.Texto("lblSenha"));
            // Exactly two buttons carry the Orange product class.
            Assert.Equal(2, Regex.Matches(nav.Html, "MobileMenuButtonProdutoOrange").Count);
            Assert.Contains("MOLHO CHEDDAR", nav.Texto("ContainerItensAuxiliares"));

            nav = Consultar("101");
            Assert.Equal("dft_div_cim", nav.Tela);
            // Looking up 101 still reaches the item screen, with its own number and password.
            Assert.Equal("Mesa: 101", nav.Texto("NumeroMesa"));
            Assert.Equal("Senha: 1010", nav.Texto("lblSenha"));
        }

        [Fact]
        public void ConsultarMesa_OrdenaPorHoraEPorProdutoNosDoisSentidos()
        {
            Navegador nav = Consultar("5");
            // The first two matches are skipped and the rest compared. The default order is by
            // time, then each btnProduto post flips the product order: ascending first, descending
            // on the second click.
            Assert.Equal(new[] { "COCA-COLA LATA", "PIZZA MUSSARELA", "BATATA FRITA" }, Itens(nav).Skip(2));

            nav.Postar("btnProduto");
            Assert.Equal(new[] { "BATATA FRITA", "COCA-COLA LATA", "PIZZA MUSSARELA" }, Itens(nav).Skip(2));

            nav.Postar("btnProduto");
            Assert.Equal(new[] { "PIZZA MUSSARELA", "COCA-COLA LATA", "BATATA FRITA" }, Itens(nav).Skip(2));
        }

        [Fact]
        public void ConsultarMesa_CodigoVazioOuDesabilitadoFicaNoTeclado()
        {
            Navegador nav = Consultar("");
            // An empty code yields the "not informed" message.
            Assert.Equal("Comanda não informada", nav.Mensagem);

            nav = Consultar("110");
            // A disabled code keeps the keypad screen and shows the refusal.
            Assert.Equal("dft_div_cmc", nav.Tela);
            Assert.Equal("Comanda 110 inválida ou desabilitada.", nav.Mensagem);
        }

        [Fact]
        public void MapaMesas_MostraCadaAbaComSuaContagem()
        {
            // Only the total of 30 is fixed. The per-tab counts come from comandaBO on the site
            // database, so state left by earlier tests does not break them.
            Navegador nav = new Navegador().Entrar().Postar("cmp_btn_MapaMesa");
            var comanda = Banco.DoSite().Facade.comandaBO;

            Assert.Equal("dft_div_cmms", nav.Tela);
            Assert.Equal("Mesas: 30", nav.Texto("cms_qtde_mesa_todos_status"));
            Assert.Equal("Mesas: " + comanda.GetCodComandasDisponiveis().Length, nav.Texto("cms_qtde_mesa_disponivel"));
            Assert.Equal("Mesas: " + comanda.GetCodComandasEmUso().Length, nav.Texto("cms_qtde_mesa_ocupada"));
            Assert.Equal("Mesas: " + comanda.GetCodComandasEmCobranca().Length, nav.Texto("cms_qtde_mesa_cobranca"));
            // The idle list is a 2D array, so rows are counted with GetLength(0).
            Assert.Equal("Mesas: " + comanda.GetCodComandasOciosas().GetLength(0), nav.Texto("cms_qtde_mesa_ociosa"));
            // Table 8 must appear in the billing tab, and a label starting with 5 in the idle tab.
            Assert.Contains("<label>8</label>", Trecho(nav, "cms_div_mapa_mesa_cobranca", "cms_mapa_todos_status"));
            Assert.Contains("<label>5", Trecho(nav, "cms_div_mapa_mesa_ociosa", "cms_mapa_cobranca"));
        }

        private static string Trecho(Navegador nav, string inicio, string fim)
        {
            int i = nav.Html.IndexOf("id=\"" + inicio + "\"");
            // The end id must occur after the start id, or the length is negative and Substring
            // throws.
            return nav.Html.Substring(i, nav.Html.IndexOf("id=\"" + fim + "\"") - i);
        }

        [Fact]
        public void CalcularConsumacaoCouvert_ComplementoComESemCouvertContado()
        {
            Banco banco = new Banco();
            // The three cases differ only in the two flags. The expected values show the couvert
            // moving into the consumption complement when the second flag is false (3 + 20 = 23),
            // and no consumption when the first flag is false.
            mdValoresCalculo comCouvert = new mdValoresCalculo(true, true, 5, 77);
            mdValoresCalculo semCouvert = new mdValoresCalculo(true, false, 5, 77);
            mdValoresCalculo semConsumacao = new mdValoresCalculo(false, false, 5, 77);

            banco.Facade.comandaBO.calcularConsumacaoCouvert(comCouvert);
            banco.Facade.comandaBO.calcularConsumacaoCouvert(semCouvert);
            banco.Facade.comandaBO.calcularConsumacaoCouvert(semConsumacao);

            Assert.Equal(20, comCouvert.vlrCouvertCalculado);
            Assert.Equal(3, comCouvert.vlrConsumacaoCalculado);
            Assert.Equal(23, semCouvert.vlrConsumacaoCalculado);
            Assert.Equal(0, semConsumacao.vlrConsumacaoCalculado);
        }

        [Fact]
        public void VerificaStatusParaUtilizar_RecusaDesconhecidaDesabilitadaECobrancaEPedePessoas()
        {
            var comanda = new Banco().Facade.comandaBO;
            bool pedePessoas;

            // Unknown and disabled codes give the same message; 8 is refused because its bill was
            // issued.
            Assert.Equal("Comanda 999 inválida ou desabilitada.", comanda.VerificaStatusParaUtilizar(999, 0, out pedePessoas));
            Assert.Equal("Comanda 110 inválida ou desabilitada.", comanda.VerificaStatusParaUtilizar(110, 0, out pedePessoas));
            Assert.Equal("A conta da comanda 8 já foi emitida.", comanda.VerificaStatusParaUtilizar(8, 0, out pedePessoas));
            Assert.Equal("", comanda.VerificaStatusParaUtilizar(5, 0, out pedePessoas));
            // An empty message means the code can be used. pedePessoas is false for 5 and true for
            // 3.
            Assert.False(pedePessoas);
            Assert.Equal("", comanda.VerificaStatusParaUtilizar(3, 0, out pedePessoas));
            Assert.True(pedePessoas);
            // Status 1 set on 4 reads back as COMANDA_VAZIA.
            comanda.setarStatusComanda(4, 1);
            Assert.Equal(StatusMesa.COMANDA_VAZIA, comanda.GetStatusComanda(4));
        }

        [Fact]
        public void GetCodComandasOciosas_SoMesasSemItemNovoHaMaisQueOsMinutos()
        {
            Banco banco = new Banco();
            string mensagem;
            // An item just sent to table 3 keeps it out of the idle list, leaving 5 and 6.
            banco.Facade.comandaBO.EnviarPedido(PedidoTests.Pedido(3, PedidoTests.Item("2001", "1")), banco.Pasta, 1, "ANA SILVA", null, out mensagem, 2);

            string[,] ociosas = banco.Facade.comandaBO.GetCodComandasOciosas();

            Assert.Equal(new[] { "5", "6" }, Enumerable.Range(0, ociosas.GetLength(0)).Select(i => ociosas[i, 0]));
            // Idle time is hours and minutes, with at least two digits for hours.
            Assert.Matches(@"^\d{2,}:\d{2}$", ociosas[0, 1]);
        }
    }
}
