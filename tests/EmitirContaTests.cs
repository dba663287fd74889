/*
 * Issuing the bill through the running page: log in, choose the bill option, post the table code
 * with the print type, then the people count, then the remote printer. Checks cover the message,
 * CONTA_IMPRESSA in the site database and the FechaMesa XML written under the web folder's
 * ImpRemota.
 */
using Kcms.Solus.Comanda;
using System.IO;
using System.Linq;
using Xunit;

namespace Mobcom.Tests
{
    /// <summary>
    /// Emitir conta.
    /// </summary>
    public class EmitirContaTests
    {
        private static Navegador Emitir(string mesa, string tipo, string pessoas, string impressora)
        {
            // The print type travels as a hidden field set alongside the table code.
            Navegador nav = new Navegador().Entrar().Postar("cmp_btn_EmitirLista")
                .Postar("cmc_btn_consultar_mesa", "cmc_txt_codigo_mesa", mesa, "client_session_tipo_impressao", tipo);
            // A changed screen or any message after the code means a refusal, so the page is
            // returned as is.
            if (nav.Tela != "dft_div_cmc" || nav.Mensagem != "")
                return nav;
            // The same keypad field now carries the people count.
            nav.Postar("cmc_btn_consultar_mesa", "cmc_txt_codigo_mesa", pessoas);
            // The printer is posted only when the printer screen is reached.
            return nav.Tela != "dft_div_cel" ? nav : nav.Postar("cel_btn_emitir_lista", "cel_ddp_impressora_remota", impressora);
        }

        [Fact]
        public void EmitirConta_EntregaFechamentoNaImpressoraEscolhidaEPoeMesaEmCobranca()
        {
            Navegador nav = new Navegador().Entrar().Postar("cmp_btn_EmitirLista")
                .Postar("cmc_btn_consultar_mesa", "cmc_txt_codigo_mesa", "6", "client_session_tipo_impressao", "Detalhada");
            // The keypad comes back with 3 filled in, and posting it yields NrPessoas 3 in the
            // XML.
            Assert.Equal("3", nav.Valor("cmc_txt_codigo_mesa"));

            nav.Postar("cmc_btn_consultar_mesa", "cmc_txt_codigo_mesa", "3");
            Assert.Equal("dft_div_cel", nav.Tela);
            Assert.Contains(">CAIXA</option>", nav.Html);

            nav.Postar("cel_btn_emitir_lista", "cel_ddp_impressora_remota", "2");
            Assert.Equal("Emissão da conta realizada com sucesso!", nav.Mensagem);
            Assert.Equal(StatusMesa.CONTA_IMPRESSA, Banco.DoSite().Facade.comandaBO.GetStatusComanda(6));
            // Single requires exactly one FechaMesa_6_ file in ImpRemota.
            string xml = File.ReadAllText(Banco.ArquivosImpressao(Banco.Web, "FechaMesa_6_").Single());
            Assert.Contains("<NrMesa>6</NrMesa>", xml);
            Assert.Contains("<IdImpressoraRemota>2</IdImpressoraRemota>", xml);
            Assert.Contains("<NrPessoas>3</NrPessoas>", xml);
            Assert.Contains("<NmVendedor>ANA SILVA</NmVendedor>", xml);
            Assert.Contains("<TipoImpressao>Detalhada</TipoImpressao>", xml);
            Assert.Contains("<Descricao>MOBCOM</Descricao>", xml);
        }

        [Fact]
        public void EmitirConta_TipoDeImpressaoDeCadaEscolha()
        {
            // Each case pairs a table with the print type expected in its XML. People and printer
            // stay at 2 and 1.
            foreach (var caso in new[] { new[] { "1", "Individual" }, new[] { "2", "Consolidada" }, new[] { "9", "Detalhada" } })
            {
                Assert.Equal("Emissão da conta realizada com sucesso!", Emitir(caso[0], caso[1], "2", "1").Mensagem);
                Assert.Contains("<TipoImpressao>" + caso[1] + "</TipoImpressao>", File.ReadAllText(Banco.ArquivosImpressao(Banco.Web, "FechaMesa_" + caso[0] + "_").Single()));
            }
        }

        [Fact]
        public void EmitirConta_RecusaMesaComComandasVinculadasEMesaEmCobranca()
        {
            // Table 10 has linked comandas; 8 already has its bill issued.
            Assert.Equal("Não é possível emitir conta de mesa com comandas vinculadas.", Emitir("10", "Individual", "2", "1").Mensagem);
            Assert.Equal("A conta da comanda 8 já foi emitida.", Emitir("8", "Individual", "2", "1").Mensagem);
        }
    }
}
