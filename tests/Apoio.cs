/*
 * Shared helpers for the tests. Banco builds a fresh copy of the sample database in a temp folder,
 * or opens the running site's App_Data, and wires Parametros and a Facade over it through
 * SqlServerSqlite. Navegador drives the running page over HTTP: it scrapes inputs and selects from
 * the last response and reposts them as a form, with one cookie container per instance. PedeMais
 * posts requests for company 1 to the Menu Service's HTTP endpoint. The assembly attribute runs
 * tests one at a time, so the static SqlServerSqlite.Pasta and the shared site database are never
 * used by two tests at once.
 */
using Kcms.Database;
using Kcms.Solus.Comanda.Services;
using Kcms.Solus.Param;
using Mono.Data.Sqlite;
using SqlServer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mobcom.Tests
{
    /// <summary>
    /// Cópia nova do banco de exemplo (schema.sql + sample-data.sql) no stand-in do SQL Server, com a Facade do MobCom sobre ela.
    /// </summary>
    public class Banco
    {
        /// <summary>
        /// Four directories above the test binaries' folder. The schema, the sample data and the
        /// Mobcom web folder are all resolved from here.
        /// </summary>
        public static readonly string Raiz = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        /// <summary>
        /// A unique folder per instance. The private constructor replaces it when an existing
        /// folder is given.
        /// </summary>
        public readonly string Pasta = Path.Combine(Path.GetTempPath(), "mobcom-testes-" + Guid.NewGuid().ToString("N"));
        public readonly DatabaseConnection Conexao;
        public readonly Parametros Parametros;
        public readonly Facade Facade;

        public static readonly string Web = Path.Combine(Raiz, "Mobcom");

        /// <summary>
        /// Banco do site em execução (App_Data da raiz web), para conferir o que as tarefas da página e do Pede+ gravaram.
        /// </summary>
        public static Banco DoSite()
        {
            // Passes a folder, so Criar is skipped and the site's existing data is read and
            // changed in place.
            return new Banco(Path.Combine(Web, "App_Data"));
        }

        public Banco() : this(null)
        {
        }

        /// <summary>
        /// Order matters. The folder must be set and SqlServerSqlite started before the connection
        /// is built, and the three parameter groups are opened before Parametros is handed to the
        /// Facade.
        /// </summary>
        private Banco(string pastaExistente)
        {
            // a mesma cultura do site (globalization do Web.config)
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pt-BR");
            if (pastaExistente != null)
                Pasta = pastaExistente;
            else
                Criar();

            SqlServerSqlite.Pasta = Pasta;
            SqlServerSqlite.Iniciar();
            Conexao = new DatabaseConnection("SqlServer", "SOLUS", "127.0.0.1", "mobcom", "mobcom");
            Parametros = new Parametros(Conexao);
            Parametros.Geral.Open();
            Parametros.Vendas.Open();
            Parametros.PdvGeral.Open();
            Facade = new Facade(Conexao, Parametros);
            // The comanda logs are written into this instance's folder.
            Facade.comandaBO.ConfiguraLog(Pasta);
        }

        private void Criar()
        {
            Directory.CreateDirectory(Pasta);
            // The SQLite file does not exist yet, and opening the connection creates it.
            using (SqliteConnection sqlite = new SqliteConnection("Data Source=" + Path.Combine(Pasta, "SOLUS.sqlite")))
            {
                sqlite.Open();
                using (SqliteCommand comando = sqlite.CreateCommand())
                {
                    // Schema and sample data are joined into one command text and run in a single
                    // ExecuteNonQuery.
                    comando.CommandText = File.ReadAllText(Path.Combine(Raiz, "database", "schema.sql")) + File.ReadAllText(Path.Combine(Raiz, "stubs", "sample-data.sql"));
                    comando.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the XML files under raiz/ImpRemota whose names start with prefixo, e.g.
        /// "FechaMesa_6_" matches FechaMesa_6_*.xml. It returns an empty array when the folder is
        /// missing.
        /// </summary>
        public static string[] ArquivosImpressao(string raiz, string prefixo)
        {
            string pasta = Path.Combine(raiz, "ImpRemota");
            return Directory.Exists(pasta) ? Directory.GetFiles(pasta, prefixo + "*.xml") : new string[0];
        }
    }

    /// <summary>
    /// Navegador mínimo: abre a página do site em execução e faz os postbacks como um navegador os envia.
    /// </summary>
    public class Navegador
    {
        public const string Url = "http://127.0.0.1:8080/Default.aspx";
        /// <summary>
        /// The cookie container keeps the session cookie across the GET and every later POST, so
        /// each Navegador is one session and a new one starts unauthenticated.
        /// </summary>
        private readonly HttpClient cliente = new HttpClient(new HttpClientHandler() { CookieContainer = new CookieContainer() });
        public string Html { get; private set; }

        public Navegador()
        {
            Html = cliente.GetStringAsync(Url).Result;
        }

        /// <summary>
        /// Builds the form from the current Html, adds the clicked button's own name and value as a
        /// browser does (Campos leaves all submit buttons out), then applies campos as alternating
        /// name/value pairs. First throws if the button is not on the page. The response replaces
        /// Html and this is returned for chaining.
        /// </summary>
        public Navegador Postar(string botao, params string[] campos)
        {
            Dictionary<string, string> formulario = Campos();
            if (botao != null)
                formulario[botao] = Atributo(Regex.Matches(Html, Input).Cast<Match>().First(m => Atributo(m.Value, "name") == botao).Value, "value");
            for (int i = 0; i < campos.Length; i += 2)
                formulario[campos[i]] = campos[i + 1];

            string corpo = string.Join("&", formulario.Select(c => WebUtility.UrlEncode(c.Key) + "=" + WebUtility.UrlEncode(c.Value)));
            Html = cliente.PostAsync(Url, new StringContent(corpo, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
            return this;
        }

        public Navegador Entrar(string vendedor = "1", string senha = "1234", string origem = "1")
        {
            return Postar("lu_btn_Logar", "lu_cmb_vendedores", vendedor, "lu_txt_vendedor_senha", senha, "lu_cmb_origens", origem);
        }

        /// <summary>
        /// Matches an input tag whose attributes are either name="value" with double quotes or a
        /// bare name, with an optional self-closing slash.
        /// </summary>
        private const string Input = "<input(?:\\s+[\\w:.-]+(?:=\"[^\"]*\")?)*\\s*/?>";

        /// <summary>
        /// Named inputs other than submit and button keep their value; an input without type is
        /// kept. For each select, the option marked selected="selected" is sent, otherwise the
        /// first option, as a browser would.
        /// </summary>
        private Dictionary<string, string> Campos()
        {
            Dictionary<string, string> campos = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, Input))
            {
                string nome = Atributo(input.Value, "name"), tipo = Atributo(input.Value, "type");
                if (nome != "" && tipo != "submit" && tipo != "button")
                    campos[nome] = Atributo(input.Value, "value");
            }
            foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                Match opcao = Regex.Match(select.Groups[2].Value, "<option[^>]*selected=\"selected\"[^>]*>");
                if (!opcao.Success)
                    opcao = Regex.Match(select.Groups[2].Value, "<option[^>]*>");
                if (opcao.Success)
                    campos[select.Groups[1].Value] = Atributo(opcao.Value, "value");
            }
            return campos;
        }

        /// <summary>
        /// The leading whitespace keeps "id" from matching inside names like "data-id". A missing
        /// attribute yields "", and values are HTML-decoded.
        /// </summary>
        private static string Atributo(string tag, string nome)
        {
            Match m = Regex.Match(tag, "\\s" + nome + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : "";
        }

        /// <summary>
        /// Chama um método da página (PageMethods) com a sessão deste navegador.
        /// </summary>
        public string Metodo(string nome, string json)
        {
            // Posts JSON to Default.aspx/<nome> with this session's cookies and returns the raw
            // body, e.g. {"d":""}.
            return cliente.PostAsync(Url + "/" + nome, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
        }

        public string Valor(string id)
        {
            // Looks only at input tags and returns "" when no input has that id.
            Match input = Regex.Matches(Html, Input).Cast<Match>().FirstOrDefault(m => Atributo(m.Value, "id") == id);
            return input == null ? "" : Atributo(input.Value, "value");
        }

        public string Texto(string id)
        {
            // The backreference makes the lazy match stop at the first closing tag with the same
            // name as the opening one. Inner tags become spaces before decoding and trimming, and
            // a missing id yields "".
            Match m = Regex.Match(Html, "<(\\w+)[^>]*id=\"" + id + "\"[^>]*>(.*?)</\\1>", RegexOptions.Singleline);
            return WebUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "<[^>]+>", " ")).Trim();
        }

        /// <summary>
        /// Current screen and last message are read from hidden inputs that the page writes on
        /// every response.
        /// </summary>
        public string Tela { get { return Valor("client_session_page"); } }
        public string Mensagem { get { return Valor("dft_thread_message"); } }
    }

    /// <summary>
    /// Cliente do Pede+: envia pedidos ao stand-in do Menu Service pela sua face HTTP.
    /// </summary>
    public static class PedeMais
    {
        public const string Url = "http://127.0.0.1:5080";
        private static readonly HttpClient cliente = new HttpClient();

        /// <summary>
        /// AES with the UTF-8 bytes of a fixed key and IV and the default CBC mode with PKCS7
        /// padding, returned as base64 for the "password" field.
        /// </summary>
        public static string Senha(string texto)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes("MobComPedeMais16");
                aes.IV = Encoding.UTF8.GetBytes("PedeMaisVetor16b");
                byte[] bytes = Encoding.UTF8.GetBytes(texto);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// Polls the company list once a second, up to 60 times. It returns as soon as the raw text
        /// contains "1" and returns silently after the last try; request failures surfaced by
        /// .Result are ignored.
        /// </summary>
        public static void AguardarEmpresa()
        {
            for (int i = 0; i < 60; i++)
            {
                try
                {
                    if (cliente.GetStringAsync(Url + "/companies").Result.Contains("1"))
                        return;
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(1000);
            }
        }

        public static string Enviar(string acao, string payload, string senha = null)
        {
            AguardarEmpresa();
            // payload is inserted as raw JSON, so it must already be valid. For Enviar("X",
            // "{\"a\":1}", "1234") the body is {"payload":{"a":1},"password":"<base64>"}, and
            // without senha the password property is left out.
            string corpo = "{\"payload\":" + payload + (senha != null ? ",\"password\":\"" + Senha(senha) + "\"" : "") + "}";
            // The body is the company's reply for that request, or the error body when the company
            // is not connected or does not answer in time.
            return cliente.PostAsync(Url + "/companies/1/" + acao, new StringContent(corpo, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
        }

        public static string Notificacao(string resposta)
        {
            // Returns the first word value of a "name" property in the reply, or "" when there is
            // none.
            return Regex.Match(resposta, "\"name\":\"(\\w+)\"").Groups[1].Value;
        }
    }
}
