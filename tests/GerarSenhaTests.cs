/*
 * Generating a table password and linking, transferring and removing comandas, on the running page
 * and on fresh databases. The keypad's next-page field picks which screen follows the code. Site
 * tests check their effects through Banco.DoSite, and fresh-database tests check the refusals and
 * that a password covers linked comandas.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Mobcom.Tests
{
    /// <summary>
    /// Gerar senha da mesa e comandas vinculadas.
    /// </summary>
    public class GerarSenhaTests
    {
        private static Navegador Teclado(Navegador nav, string proximaTela, string codigo)
        {
            // The next-page hidden field picks which screen handles the posted code, e.g.
            // dft_div_gs for the password screen and dft_div_vc for linking.
            return nav.Postar("cmc_btn_consultar_mesa", "client_session_teclado_next_page", proximaTela, "cmc_txt_codigo_mesa", codigo);
        }

        [Fact]
        public void GerarSenha_NovaSenhaDaMesa()
        {
            Navegador nav = Teclado(new Navegador().Entrar(), "dft_div_gs", "12");
            Assert.Equal("dft_div_gerar_senha", nav.Tela);
            Assert.Equal("Mesa: 12", nav.Valor("btnMesaComanda"));

            nav.Postar("cmm_btn_GerarSenhaMesa");
            // Takes the four digits from the message. If the message differs, senha is "" and the
            // next assertion fails.
            string senha = Regex.Match(nav.Mensagem, @"^Nova senha da mesa 12: (\d{4})$").Groups[1].Value;
            Assert.NotEqual("", senha);
            Assert.Equal("Senha: " + senha, nav.Valor("btnSenhaMesaComanda"));
        }

        [Fact]
        public void VincularTransferirERemoverComanda()
        {
            // Opens table 13 on the password screen, then links comanda 104 to it.
            Navegador nav = Teclado(Teclado(new Navegador().Entrar(), "dft_div_gs", "13"), "dft_div_vc", "104");
            Assert.Equal("dft_div_gerar_senha", nav.Tela);
            Assert.Contains("cms_div_comadas_vinculadas_mesa_onclick(104)", nav.Html);

            // 102 is already on table 11, so the page fills the transfer fields with 13 and 11
            // instead of linking.
            Teclado(nav, "dft_div_vc", "102");
            Assert.Equal("13", nav.Valor("dft_thread_cod_mesa_transferida"));
            Assert.Equal("11", nav.Valor("dft_thread_cod_comanda_transferida"));
            string transferir = "{\"codMesa\":13,\"codComanda\":102}";
            // A new Navegador has no logged-in session, so the page method answers with the
            // inactivity message and 102 stays on 11.
            Assert.Contains("O tempo de inatividade da sess", new Navegador().Metodo("TransferirComanda", transferir));
            Assert.Equal(11, Banco.DoSite().Facade.comandaBO.GetCodigoMesaByComanda(102));
            // The logged-in session gets an empty string result, after which reloading 13's list
            // shows 102.
            Assert.Equal("{\"d\":\"\"}", nav.Metodo("TransferirComanda", transferir));
            nav.Postar("cmm_btn_CarregarComandasLigadasMesa", "dft_thread_cod_mesa_atual", "13");
            Assert.Contains("cms_div_comadas_vinculadas_mesa_onclick(102)", nav.Html);

            nav.Postar("cmm_btn_RemoverMesaDaComanda", "CodComandaParaRemover", "104");
            Assert.DoesNotContain("cms_div_comadas_vinculadas_mesa_onclick(104)", nav.Html);
            // A removed comanda maps to table 0.
            Assert.Equal(0, Banco.DoSite().Facade.comandaBO.GetCodigoMesaByComanda(104));
        }

        [Fact]
        public void GerarSenha_ComandaVinculadaOuMesaInvalidaRecusa()
        {
            // A linked comanda cannot get its own password, and 110 is refused as an invalid
            // table.
            Assert.StartsWith("A comanda informada está vinculada a uma mesa.", Teclado(new Navegador().Entrar(), "dft_div_gs", "101").Mensagem);
            Assert.Equal("Mesa inválida", Teclado(new Navegador().Entrar(), "dft_div_gs", "110").Mensagem);
        }

        [Fact]
        public void AdicionarComandaAMesa_RecusaAElaMesmaMesaDesconhecidaEComandaDeOutraMesa()
        {
            var comanda = new Banco().Facade.comandaBO;

            Assert.Equal("Não é possível vincular a mesa a ela mesma.", comanda.AdicionarComandaAMesa(12, 12, false));
            Assert.Equal("Mesa inválida", comanda.AdicionarComandaAMesa(999, 104, false));
            Assert.Equal("A comanda 101 já está vinculada à mesa 10.", comanda.AdicionarComandaAMesa(12, 101, false));
            // Table 5 has items, so no comanda can be linked to it.
            Assert.Equal("Não é possível vincular comandas a uma mesa com itens.", comanda.AdicionarComandaAMesa(5, 104, false));
        }

        [Fact]
        public void TransferirComanda_RecusaQuandoAComandaVinculadaTemItens()
        {
            Banco banco = new Banco();
            string mensagem;
            // One item sent to 102 gives table 11 items, so the transfer below is refused and the
            // link stays.
            banco.Facade.comandaBO.EnviarPedido(PedidoTests.Pedido(102, PedidoTests.Item("2001", "1")), banco.Pasta, 1, "ANA SILVA", null, out mensagem, 1);

            Assert.False(banco.Facade.comandaBO.MesaVinculadaSemIntens(11));
            Assert.Equal("A comanda 102 não pode ser transferida: a mesa 11 possui itens.", banco.Facade.comandaBO.TransferirComandaDeMesa(13, 102));
            Assert.Equal(11, banco.Facade.comandaBO.GetCodigoMesaByComanda(102));
        }

        [Fact]
        public void GerarSenhaParaMesa_SenhaValeParaAsComandasVinculadas()
        {
            var comanda = new Banco().Facade.comandaBO;

            // The password is the last ':'-separated part of the returned text. int.Parse accepts
            // the space left after the colon.
            int senha = int.Parse(comanda.GerarSenhaParaMesa(10).Split(':').Last());

            Assert.True(comanda.SenhaValida(101, senha));
            Assert.True(comanda.SenhaValida(10, senha));
            // A different value is refused for the linked comanda.
            Assert.False(comanda.SenhaValida(101, 1101));
        }
    }
}
