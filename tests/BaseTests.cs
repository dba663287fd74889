/*
 * Checks rules that login and page opening rest on: the minimum database version warning on the
 * running site, seller credential checks on a fresh database, and the pt-BR conversion extensions.
 */
using Kcms.Class;
using Kcms.Solus.Entity.Entities.DBSOLUS;
using System;
using Xunit;

namespace Mobcom.Tests
{
    /// <summary>
    /// Regras em que a entrada e a abertura da página se apoiam.
    /// </summary>
    public class BaseTests
    {
        [Fact]
        public void AbrirPagina_VersaoDoBancoMenorQueLastUpdateSQLAvisa()
        {
            Banco site = Banco.DoSite();
            // Lowers the site's recorded database version so the page shows the version warning on
            // open.
            site.Conexao.Executar("UPDATE PARAM_GERAL SET LASTUPDATE_DB = 0");
            try
            {
                Assert.Equal("Para rodar esta aplicação necessita-se da versão mínima 1 do banco de dados.", new Navegador().Mensagem);
            }
            finally
            {
                // Restored in finally so later tests against the site are not stopped by the
                // warning, even when the assertion fails.
                site.Conexao.Executar("UPDATE PARAM_GERAL SET LASTUPDATE_DB = 1");
            }
        }

        [Fact]
        public void IsCredencialValida_ConfereCodigoESenhaEPreencheNome()
        {
            Banco banco = new Banco();
            CDVENDEDORES certo = new CDVENDEDORES() { CODVENDEDOR = 2, SENHA = "4321" };
            CDVENDEDORES errado = new CDVENDEDORES() { CODVENDEDOR = 2, SENHA = "1234" };
            // A quote-based password must be refused like any wrong password.
            CDVENDEDORES aspas = new CDVENDEDORES() { CODVENDEDOR = 2, SENHA = "' OR '1'='1" };

            Assert.True(banco.Facade.vendedorBO.IsCredencialValida(ref certo));
            // A valid check also fills NOME on the object passed by ref.
            Assert.Equal("BRUNO COSTA", certo.NOME);
            Assert.False(banco.Facade.vendedorBO.IsCredencialValida(ref errado));
            Assert.False(banco.Facade.vendedorBO.IsCredencialValida(ref aspas));
        }

        [Fact]
        public void Conversoes_DaPaginaNaCulturaPtBR()
        {
            // Created only for its side effect of setting pt-BR on the thread, which makes the
            // comma the decimal separator below.
            new Banco();

            Assert.Equal(2.5m, "2,5".ToDecimal(enmCalcType.Dec));
            // Expects 2 for 2.5.
            Assert.Equal(2, 2.5m.ToInt());
            Assert.Equal(0, "abc".ToInt32OrDefault());
            Assert.Equal(12.5m, "12,50".ToDecimalOrDefault());
            Assert.Equal("12,50", 12.5m.ToString(2));
            Assert.True("S".ToBool());
            Assert.True("true".ToBoolean());
            Assert.False("N".ToBool());
            Assert.Equal("PAO DE QUEIJO", "PÃO DE QUEIJO!".RemoveSpecialChars());
            Assert.Throws<FormatException>(() => "x".ToInt32());
        }
    }
}
