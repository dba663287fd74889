/*
 * Page tasks on the running site, posted as a browser would: the login screen with sellers,
 * origins and product data, login success and refusals, ending the session, the about box and the
 * error screen's back button.
 */
using Xunit;

namespace Mobcom.Tests
{
    /// <summary>
    /// Tarefas da página sobre o site em execução (./start.sh), como um navegador as posta.
    /// </summary>
    public class PaginaTests
    {
        [Fact]
        public void AbrirPagina_MostraLoginComVendedoresEOrigens()
        {
            Navegador nav = new Navegador();

            Assert.Equal("dft_div_lu", nav.Tela);
            Assert.Contains(">ANA SILVA</option>", nav.Html);
            Assert.Contains(">VARANDA</option>", nav.Html);
            // The product list is sent to the page in a hidden input.
            Assert.Contains("CODBARRA=1001", nav.Valor("dft_pct_cdprodutos"));
        }

        [Fact]
        public void Entrar_SenhaCorretaAbreMenuComNomeDoGarcom()
        {
            Navegador nav = new Navegador().Entrar();

            Assert.Equal("dft_div_cmp", nav.Tela);
            Assert.Equal("ANA SILVA", nav.Texto("cmp_lbl_garcom_nome"));
        }

        [Fact]
        public void Entrar_SenhaErradaOuSemOrigemRecusa()
        {
            Assert.Equal("Nome de usuário ou senha incorreto", new Navegador().Entrar(senha: "9999").Mensagem);
            // Origin -1 stands for no origin chosen and is refused before the password matters.
            Assert.Equal("Favor selecionar a origem.", new Navegador().Entrar(origem: "-1").Mensagem);
        }

        [Fact]
        public void EncerrarSessao_VoltaAoLogin()
        {
            // Ending the session returns to the login screen with its own message.
            Navegador nav = new Navegador().Entrar().Postar("btnEncerrarSessao");

            Assert.Equal("dft_div_lu", nav.Tela);
            Assert.Equal("Sessão encerrada", nav.Mensagem);
        }

        [Fact]
        public void Sobre_MostraDadosDoAssembly()
        {
            Navegador nav = new Navegador();

            Assert.Equal("Mobcom", nav.Texto("about_AssemblyTitle"));
            Assert.Equal("Kcms Sistemas", nav.Texto("about_AssemblyCompany"));
            Assert.Equal("2.0.0.0", nav.Texto("about_version"));
            Assert.Equal("(00) 5555-0100", nav.Texto("about_contato"));
            Assert.Contains("Copyright", nav.Texto("about_AssemblyCopyright"));
        }

        [Fact]
        public void TelaDeErro_BotaoVoltaAoMenu()
        {
            // The error screen's back button leads to the main menu.
            Navegador nav = new Navegador().Entrar().Postar("aer_btn_retroceder");

            Assert.Equal("dft_div_cmp", nav.Tela);
        }
    }
}
