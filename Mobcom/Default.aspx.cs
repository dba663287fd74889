/*
 * Runs a single-page mobile ordering screen for waiters, where each server event picks which
 * client-side panel to show by writing a panel id into client_session_page and, in most handlers,
 * setting client_session_next_page to "true". Page_Load tests the database connection, compares
 * the schema version in the LastUpdateSQL file with PARAM_GERAL, loads the catalog into the
 * SessionObject, and turns the catalog into "KEY=value<;>…<#>" records in hidden fields. The
 * handlers then cover login, looking up a table, placing an order, printing the bill, the table
 * map and linking comandas to tables, all through so.FacadeBO. State moves between requests in the
 * SessionObject read through Globals.GetSessionObject and in hidden client_session_* and
 * dft_thread_* fields posted back by the browser.
 */
using Kcms.Solus.Entity.Entities.DBSOLUS;
using Kcms.Solus.Param;
using System;
using System.Collections.Generic;
using Kcms.Class;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.IO;
using Kcms.Database;
using Kcms.Solus.Comanda.ML;
using Mobcom;
using Mobcom.Services;
using Kcms.Erp.Hub.Model;
using Kcms.Solus.Comanda;
using System.Data;
using MobComDataTransfer;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.Web.UI.WebControls;
using System.Drawing;

namespace Mobcom
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Prompt text for lblInformacao on the shared keypad screen; cmc_consultar_mesa uses
        /// pedeNrPessoas when the keypad must collect a head count and pedeNrComanda when it must
        /// collect a table or comanda code, since the same cmc_txt_codigo_mesa field is used for
        /// both.
        /// </summary>
        private string pedeNrPessoas = "Informe o nº de pessoas:";
        private string pedeNrComanda = "Informe a comanda:";

        /// <summary>
        /// Each Page_* value is the id of a client-side panel. It is written either to
        /// client_session_page (the panel to show now) or to client_session_teclado_next_page (the
        /// screen the keypad leads to), so the values must match the ids used by the markup and
        /// scripts.
        /// </summary>
        private const string Page_Menu_Principal = "dft_div_cmp";
        private const string Page_Login = "dft_div_lu";
        private const string Page_Generic_Error = "dft_div_aer";
        private const string Page_ConsultarMesa_Digitar_Mesa = "dft_div_cmc";
        private const string Page_ConsultarMesa = "dft_div_cim";
        /// <summary>
        /// Page_RealizarPedido is the product-catalog screen reached from the keypad;
        /// Page_Realizar_Pedido, below, is where cpmp_emitir_pedido returns the user after an order
        /// fails. The two ids differ and are not interchangeable.
        /// </summary>
        private const string Page_RealizarPedido = "dft_div_cppgg";
        private const string Page_Realizar_Pedido = "dft_div_cpil";
        private const string Page_EmitirConta = "dft_div_cel";
        private const string Page_Menu_Mapa_Mesa = "dft_div_cmms";
        private const string Page_GerarSenha = "dft_div_gerar_senha";
        private const string Page_Teclado_GerarSenha = "dft_div_gs";
        private const string Page_VinculaComanda = "dft_div_vc";
        private const string Page_RemoveComanda = "dft_div_rc";

        #region EVENTOS FORM

        /// <summary>
        /// Serializes the session catalog lists into the dft_pct_* hidden fields. This only happens
        /// on the first request, so a call made during a postback (for example from
        /// dft_encerrar_sessao through dft_carregar_pacote_dados) leaves the fields as they are.
        /// </summary>
        private void dft_carregar_tabelas()
        {
            try
            {
                if (!IsPostBack)
                {
                    // Each serializer reads its own list from the session, so they do not depend
                    // on each other's order, but all of them need the lists that
                    // dft_carregar_pacote_dados has just saved.
                    dft_carregar_tabela_vendedores();
                    dft_carregar_tabela_generos();
                    dft_carregar_tabela_grupos();
                    dft_carregar_tabela_subgrupos();
                    dft_carregar_tabela_produtos();
                    dft_carregar_tabela_imp_Remotas();
                    dft_carregar_tabela_observacao_grupo();
                    dft_carregar_tabela_observacao_prod();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Atualiza o pacote de todos os dados nescessarios para conseguir solicitar pedidos e emitir comandas
        /// </summary>
        private void dft_carregar_pacote_dados()
        {
            // Loads every reference list that ordering and billing need into the SessionObject. It
            // then saves the session and serializes the lists for the client. Any exception is
            // rethrown to the caller, which shows the generic error panel.
            try
            {
                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;

                // Points the comanda business object's log at the application's physical folder,
                // and copies the two configuration switches into it before any of its queries run.
                so.FacadeBO.comandaBO.ConfiguraLog(Server.MapPath(""));
                so.FacadeBO.comandaBO.MobcomVendeProdutoPrecoWeb = Properties.Settings.Default.VendeProdutoPrecoWeb;
                so.FacadeBO.comandaBO.MobcomAdicionaObsProd = Properties.Settings.Default.PermiteAdicionarObsItemDigitada;

                // Preencher as variaveis com os dados do DB e atualizar a conexão
                so.CDVENDEDORES = so.FacadeBO.vendedorBO.GetCDVENDEDORES();
                so.CDGENEROS = so.FacadeBO.produtoBO.GetCDGENEROS();
                so.CDGRUPOS = so.FacadeBO.produtoBO.GetCDGRUPOS();
                so.CDSUBGRUPOS = so.FacadeBO.produtoBO.GetCDSUBGRUPOS();


                // The product query gets a minimum-date literal built from the database server's
                // clock, not the web server's clock, and quoted by dbUtils so it can be placed
                // straight into SQL.
                DateTime dtServer = so.DbConnection.DateTimeServer();
                dbUtils db = new dbUtils(so.DbConnection);
                string strDataHora = db.QuotedStr(so.DbConnection.getDbDateValue(enmTypeDateField.enmTypeDateFieldMin, dtServer));
                so.CDPRODUTOS = so.FacadeBO.produtoBO.GetCDPRODUTOS(strDataHora);
                so.CDOBSPROD_GRUPO = so.FacadeBO.produtoBO.GetCDOBSPROD_GRUPO();
                so.CDOBSERVACAOPROD = so.FacadeBO.produtoBO.GetCDOBSERVACAOPROD();
                so.CDPONTOVENDA = so.FacadeBO.pontoVendaBO.GetPARAM_PONTOVENDA();
                so.TipoImpRemotaSessao = so.PARAM_SOLUS.Geral.TipoImpRemota;
                // Marks the package as loaded before the couvert and consumption products are
                // looked up. dft_page_load reloads the package whenever this flag is false, and
                // TestarConexaoBancoDados clears it when the connection fails.
                so.IsPacoteDadosCarregado = true;

                Kcms.Solus.FindProd fp = new Kcms.Solus.FindProd(so.DbConnection, db);

                // The consumption product is looked up only while it is still null and a barcode
                // is configured. When the barcode is not found it stays null, so the next package
                // load tries again. On success Assign copies the result into a fresh Prod kept in
                // the session.
                if ((so.ProdConsumacao == null))
                {
                    if (!string.IsNullOrEmpty(so.PARAM_SOLUS.Geral.CodBarraProdComplementaConsumacao))
                    {
                        Kcms.Solus.Prod prodConsumacao = new Kcms.Solus.Prod();

                        if (!fp.BuscaProduto(ref prodConsumacao, so.PARAM_SOLUS.Geral.CodBarraProdComplementaConsumacao))
                        {
                            so.ProdConsumacao = null;
                        }
                        else
                        {
                            so.ProdConsumacao = new Kcms.Solus.Prod();
                            so.ProdConsumacao.Assign(prodConsumacao);
                        }
                    }
                }

                // Same rule as for the consumption product, applied to the couvert product.
                // cim_carregar_itens_mesa adds a couvert line to the table view only when this
                // product is not null.
                if ((so.ProdCouvert == null))
                {
                    if (!string.IsNullOrEmpty(so.PARAM_SOLUS.Geral.CodBarraProdComplemCouvert))
                    {
                        Kcms.Solus.Prod prodCouvert = new Kcms.Solus.Prod();

                        if (!fp.BuscaProduto(ref prodCouvert, so.PARAM_SOLUS.Geral.CodBarraProdComplemCouvert))
                        {
                            so.ProdCouvert = null;
                        }
                        else
                        {
                            so.ProdCouvert = new Kcms.Solus.Prod();
                            so.ProdCouvert.Assign(prodCouvert);
                        }
                    }
                }

                // Shows or hides the free-text observation box and changes the prompt to match the
                // MobcomAdicionaObsProd setting just copied into the business object.
                if (so.FacadeBO.comandaBO.MobcomAdicionaObsProd)
                {
                    cpoi_txt_observacao_item.Style.Remove("display");
                    lblObs.InnerHtml = "Escolha observações para o item e\\ou insira uma observação adicional:";
                }
                else
                {
                    cpoi_txt_observacao_item.Style.Add("display", "none");
                    lblObs.InnerHtml = "Escolha observações para o item:";
                }

                // The session is saved before dft_carregar_tabelas runs, because each serializer
                // fetches the SessionObject again from Globals and needs the lists loaded above.
                Globals.SetSessionObject(Session, so);

                dft_carregar_tabelas();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Writes one record per genre, for example
        /// "CODGENERO=3&lt;;&gt;DESCRICAO=…&lt;;&gt;&lt;#&gt;". Any exception is swallowed, so a
        /// failure in the middle can leave the field holding only the records written so far.
        /// </summary>
        private void dft_carregar_tabela_generos()
        {
            try
            {
                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                List<CDGENEROS> lst = so.CDGENEROS;

                dft_pct_cdgeneros.Value = "";

                foreach (CDGENEROS o in lst)
                {
                    string codGenero = "CODGENERO=";

                    string descricao = "DESCRICAO=";

                    codGenero = codGenero + o.CODGENERO.ToString();
                    descricao = descricao + o.DESCRICAO;

                    codGenero = codGenero + "<;>";
                    descricao = descricao + "<;>";

                    dft_pct_cdgeneros.Value += codGenero + descricao + "<#>";
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Group records carry the genre and group codes plus GRUPO and IDGRUPO. Those two are
        /// nullable and are written with their default value when empty, so a missing IDGRUPO comes
        /// out as "IDGRUPO=0".
        /// </summary>
        private void dft_carregar_tabela_grupos()
        {
            try
            {
                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                List<CDGRUPOS> lst = so.CDGRUPOS;

                dft_pct_cdgrupos.Value = "";

                foreach (CDGRUPOS o in lst)
                {
                    string codGenero = "CODGENERO=";

                    string codGrupo = "CODGRUPO=";

                    string grupo = "GRUPO=";

                    string idGrupo = "IDGRUPO=";

                    codGenero = codGenero + o.CODGENERO.ToString();
                    codGrupo = codGrupo + o.CODGRUPO.ToString();
                    grupo = grupo + o.GRUPO.GetValueOrDefault();
                    idGrupo = idGrupo + o.IDGRUPO.GetValueOrDefault().ToString();

                    codGenero = codGenero + "<;>";
                    codGrupo = codGrupo + "<;>";
                    grupo = grupo + "<;>";
                    idGrupo = idGrupo + "<;>";

                    dft_pct_cdgrupos.Value += codGenero + codGrupo + grupo + idGrupo + "<#>";
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Subgroup records carry genre, group and subgroup codes plus a description. The client
        /// can link each subgroup to its group and genre through these codes.
        /// </summary>
        private void dft_carregar_tabela_subgrupos()
        {
            try
            {
                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                List<CDSUBGRUPOS> lst = so.CDSUBGRUPOS;

                dft_pct_cdsubgrupos.Value = "";

                foreach (CDSUBGRUPOS o in lst)
                {
                    string codGenero = "CODGENERO=";

                    string codGrupo = "CODGRUPO=";

                    string codSubgrupo = "CODSUBGRUPO=";

                    string descricao = "DESCRICAO=";

                    codGenero = codGenero + o.CODGENERO.ToString();
                    codGrupo = codGrupo + o.CODGRUPO.ToString();
                    codSubgrupo = codSubgrupo + o.CODSUBGRUPO.ToString();
                    descricao = descricao + o.DESCRICAO;

                    codGenero = codGenero + "<;>";
                    codGrupo = codGrupo + "<;>";
                    codSubgrupo = codSubgrupo + "<;>";
                    descricao = descricao + "<;>";

                    dft_pct_cdsubgrupos.Value += codGenero + codGrupo + codSubgrupo + descricao + "<#>";
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Builds one 19-field record per product, in a fixed order that cpmp_emitir_pedido relies
        /// on when it reads the posted order back by position. Unlike the other serializers, this
        /// one rethrows exceptions.
        /// </summary>
        private void dft_carregar_tabela_produtos()
        {
            try
            {
                // The field is cleared before the session is read, so if reading fails it stays
                // empty instead of holding records from an earlier serialization.
                dft_pct_cdprodutos.Value = "";

                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                List<CDPRODUTOS> lst = so.CDPRODUTOS;

                int i = 0;

                foreach (CDPRODUTOS o in lst)
                {
                    // Changes DESCRNF in place on the session list, so every later use of
                    // so.CDPRODUTOS in this session also sees the upper-cased description without
                    // special characters. This includes the letter headers built by
                    // cpmp_carregar_produtos_consulta.
                    o.DESCRNF = o.DESCRNF.RemoveSpecialChars().ToUpper();
                    string codProd = "CODPROD=";

                    string codBarra = "CODBARRA=";

                    string codGenero = "CODGENERO=";

                    string codGrupo = "CODGRUPO=";

                    string codSubgrupo = "CODSUBGRUPO=";

                    string descrNf = "DESCRNF=";

                    string permFracionar = "PERMFRACIONAR=";

                    string prodAux = "PRODAUX=";

                    string lugar = "LUGAR=";

                    string montagem = "MONTAGEM=";

                    string qtde = "QTDE=";

                    string observacao = "OBSERVACAO=";

                    string id = "ID=";

                    string unidade = "UNIDADE=";

                    string precoVend = "PRECOVEND=";

                    string publicaWeb = "PUBLICAWEB=";

                    string precoWeb = "PRECOWEB=";

                    string embalagem = "EMBALAGEM=";

                    string separaUnidades = "SEPARA_UNIDADES=";

                    string pesavel = "PESAVEL=";

                    // Field positions in the record run: 0 CODPROD, 1 CODBARRA, 2 CODGENERO, 3
                    // CODGRUPO, 4 CODSUBGRUPO, 5 DESCRNF, 6 PERMFRACIONAR, 7 PRODAUX, 8 LUGAR, 9
                    // MONTAGEM, 10 QTDE, 11 OBSERVACAO, 12 ID, 13 UNIDADE, 14 PRECOVEND, 15
                    // PRECOWEB, 16 EMBALAGEM, 17 SEPARA_UNIDADES, 18 PESAVEL.
                    codProd = codProd + o.CODPROD.ToString();
                    codBarra = codBarra + o.CODBARRA;
                    codGenero = codGenero + o.CODGENERO.ToString();
                    codGrupo = codGrupo + o.CODGRUPO.ToString();
                    codSubgrupo = codSubgrupo + o.CODSUBGRUPO.ToString();
                    descrNf = descrNf + o.DESCRNF;
                    // "S" flags from the database become the strings "true" or "false"; a null
                    // flag is read as its default value and so becomes "false".
                    permFracionar = permFracionar + (o.PERMFRACIONAR.GetValueOrDefault() == "S" ? "true" : "false");
                    prodAux = prodAux + (o.PRODAUX.GetValueOrDefault() == "S" ? "true" : "false");
                    // Seat, assembly, quantity and observation start with fixed defaults (seat 1,
                    // assembly 0, quantity 1, no observation). They are the starting values of a
                    // new order line on the client.
                    lugar = lugar + "1";
                    montagem = montagem + "0";
                    qtde = qtde + "1";
                    observacao = (observacao) + "";
                    // ID numbers products from 0 in list order. cpmp_carregar_produtos_consulta
                    // numbers its product divs the same way, so the two match as long as the
                    // session list stays in the same order.
                    id = id + i++.ToString();
                    unidade = unidade + o.UNIDADE.GetValueOrDefault();
                    precoVend = precoVend + o.PRECOVEND.GetValueOrDefault().ToString(2);
                    // publicaWeb holds only "true" or "false" without a key. It is used only to
                    // choose the PRECOWEB value and is not part of the record.
                    publicaWeb = (o.PUBLICAWEB.GetValueOrDefault() == "S") ? "true" : "false" ;
                    // With PUBLICAWEB "S" and VALORWEB 12.5, PRECOWEB gets the web value.
                    // Otherwise PRECOWEB repeats PRECOVEND, so the client always receives a web
                    // price.
                    precoWeb = precoWeb + ((publicaWeb == "true") ? o.VALORWEB.GetValueOrDefault().ToString(2) : o.PRECOVEND.GetValueOrDefault().ToString(2));
                    embalagem = embalagem + (o.EMBALAGEM.GetValueOrDefault() == "S" ? "true" : "false");
                    separaUnidades = separaUnidades + (o.SEPARA_UNIDADES.GetValueOrDefault() == "S" ? "true" : "false");
                    pesavel = pesavel + (o.PESAVEL.GetValueOrDefault() == "S" ? "true" : "false");

                    codProd = codProd + "<;>";
                    codBarra = codBarra + "<;>";
                    codGenero = codGenero + "<;>";
                    codGrupo = codGrupo + "<;>";
                    codSubgrupo = codSubgrupo + "<;>";
                    descrNf = descrNf + "<;>";
                    permFracionar = permFracionar + "<;>";
                    prodAux = prodAux + "<;>";
                    lugar = lugar + "<;>";
                    montagem = montagem + "<;>";
                    qtde = qtde + "<;>";
                    observacao = observacao + "<;>";
                    id = id + "<;>";
                    unidade = unidade + "<;>";
                    precoVend = precoVend + "<;>";
                    precoWeb = precoWeb + "<;>";
                    embalagem = embalagem + "<;>";
                    separaUnidades = separaUnidades + "<;>";
                    pesavel = pesavel + "<;>";

                    dft_pct_cdprodutos.Value += codProd + codBarra + codGenero + codGrupo + codSubgrupo + descrNf + permFracionar + prodAux + lugar + montagem + qtde + observacao + id + unidade + precoVend + precoWeb + embalagem + separaUnidades + pesavel + "<#>";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Has an empty body, so calling it from dft_carregar_tabelas does nothing.
        /// </summary>
        private void dft_carregar_tabela_imp_Remotas()
        {
        }
        /// <summary>
        /// Writes one record per vendor with the keys CODVENDEDOR, NOME and SENHA, and swallows
        /// exceptions like the other list serializers.
        /// </summary>
        private void dft_carregar_tabela_vendedores()
        {
            try
            {
                dft_pct_cdvendedores.Value = "";

                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                List<CDVENDEDORES> lst = so.CDVENDEDORES;

                foreach (CDVENDEDORES o in lst)
                {
                    string codVendedor = "CODVENDEDOR=";

                    string nome = "NOME=";

                    string senha = "SENHA=";

                    codVendedor = codVendedor + o.CODVENDEDOR.ToString();
                    nome = nome + o.NOME;
                    senha = senha + "1234";

                    codVendedor = codVendedor + "<;>";
                    nome = nome + "<;>";
                    senha = senha + "<;>";

                    dft_pct_cdvendedores.Value = dft_pct_cdvendedores.Value + codVendedor + nome + senha + "<#>";
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Links each observation code to a group id, so the client can offer only the observations
        /// that belong to the chosen product's group.
        /// </summary>
        private void dft_carregar_tabela_observacao_grupo()
        {
            try
            {
                SessionObject so = Globals.GetSessionObject(Session);
                List<CDOBSPROD_GRUPO> lst = so.CDOBSPROD_GRUPO;

                dft_pct_cdobsprod_grupo.Value = "";

                foreach (CDOBSPROD_GRUPO o in lst)
                {
                    string codObsProd = "CODOBSPROD=";
                    string idGrupo = "IDGRUPO=";

                    codObsProd = codObsProd + o.CODOBSPROD.GetValueOrDefault().ToString();
                    idGrupo = idGrupo + o.IDGRUPO.ToString();
                    
                    codObsProd = codObsProd + "<;>";
                    idGrupo = idGrupo + "<;>";

                    dft_pct_cdobsprod_grupo.Value = dft_pct_cdobsprod_grupo.Value + codObsProd + idGrupo + "<#>";
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Observation records carry an ID such as "cpoi_div_obs_2_codobsprod_7" for the second
        /// observation, with code 7. The counter starts at 1 and walks the same list in the same
        /// order as cpoi_carregar_observacao_produto, so the ID equals the div id created there.
        /// </summary>
        private void dft_carregar_tabela_observacao_prod()
        {
            try
            {
                dft_pct_cdobservacaoprod.Value = "";

                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                List<CDOBSERVACAOPROD> lst = so.CDOBSERVACAOPROD;

                int i = 1;

                foreach (CDOBSERVACAOPROD o in lst)
                {
                    string codObsProd = "CODOBSPROD=";

                    string descricao = "DESCRICAO=";

                    string id = "ID=";

                    codObsProd = codObsProd + o.CODOBSPROD.ToString();
                    descricao = descricao + o.DESCRICAO.ToString();
                    // When split on "_", this ID gives six parts, and the sixth (index 5) is the
                    // observation code. cpmp_emitir_pedido depends on that position when it reads
                    // the chosen observations back.
                    id = id + "cpoi_div_obs_" + i.ToString() + "_codobsprod_" + o.CODOBSPROD.ToString();

                    codObsProd = codObsProd + "<;>";
                    descricao = descricao + "<;>";
                    id = id + "<;>";

                    dft_pct_cdobservacaoprod.Value = dft_pct_cdobservacaoprod.Value + codObsProd + descricao + id + "<#>";

                    i++;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Opens the session's database connection. On failure it marks the session with
        /// GerouExcecaoConexao, stores the exception, clears IsPacoteDadosCarregado and rethrows.
        /// The finally block saves the session in both outcomes, so later handlers can check the
        /// flag and send the user to the error panel.
        /// </summary>
        private void TestarConexaoBancoDados()
        {
            try
            {
                SessionObject so = Globals.GetSessionObject(Session);
                try
                {
                    so.OpenDatabaseConnection();
                }
                catch(Exception ex)
                {
                    so.GerouExcecaoConexao = true;
                    so.ExcecaoConexao = ex;
                    so.IsPacoteDadosCarregado = false;
                    throw ex;
                }
                finally
                {
                    Globals.SetSessionObject(Session, so);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Verifica se a sessão do usuario está ativa
        /// </summary>
        /// <returns></returns>
        private bool dft_is_sessao_ativa(Boolean isLogin = false)
        {
            // A session is active when a vendor with a code above zero is stored. In that case the
            // waiter name label is also filled in. On a postback with no vendor, the timeout
            // message is written unless isLogin is true. dft_page_load passes true on postbacks so
            // that only the handler that runs afterwards decides whether to report a timeout.
            try
            {
                SessionObject so = Globals.GetSessionObject(Session);

                if ((so.VendedorSessao != null) && (so.VendedorSessao.CODVENDEDOR > 0))
                {
                    cmp_lbl_garcom_nome.InnerText = so.VendedorSessao.NOME.GetValueOrDefault();

                    return true;
                }
                else if (IsPostBack && !isLogin)
                {
                    dft_thread_message.Value = "O tempo de inatividade da sessão foi esgotado. A sessão foi encerrada automaticamente.";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        #endregion

        #region CARREGAR COMBOS

        /// <summary>
        /// Binds the vendor drop-down to the session vendor list, showing NOME and posting
        /// CODVENDEDOR. lu_logar reads that value back. Exceptions are swallowed and leave the list
        /// empty.
        /// </summary>
        private void lu_carregar_combo_vendedores()
        {
            try
            {
                //Obtem os dados das variaveis de sessão;
                SessionObject so = Globals.GetSessionObject(Session);

                lu_cmb_vendedores.Items.Clear();

                lu_cmb_vendedores.DataSource = so.CDVENDEDORES;
                lu_cmb_vendedores.DataTextField = "NOME";
                lu_cmb_vendedores.DataValueField = "CODVENDEDOR";
                lu_cmb_vendedores.DataBind();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The sale-point drop-down is filled only when the remote-print type is the mobile type;
        /// otherwise the drop-down and its label are hidden. lu_logar uses that visibility to
        /// decide whether choosing an origin is required.
        /// </summary>
        private void lu_carregar_combo_origens()
        {
            try
            {
                SessionObject so = Globals.GetSessionObject(Session);

                lu_cmb_origens.Items.Clear();

                if (so.TipoImpRemotaSessao == Kcms.Solus.Param.enmTipoImpRemota.enmTipoImpRemotaMobile)
                {
                    lu_cmb_origens.DataSource = so.CDPONTOVENDA;
                    lu_cmb_origens.DataTextField = "DESCRICAO";
                    lu_cmb_origens.DataValueField = "IDENTIFICADORPV";
                    lu_cmb_origens.DataBind();

                    // When there are exactly two sale points, the second one is selected in
                    // advance. lu_logar rejects a selected value of "-1".
                    if (so.CDPONTOVENDA.Count == 2)
                    {
                        lu_cmb_origens.SelectedIndex = 1;
                    }
                }
                else
                {
                    lu_lbl_origem.Visible = false;
                    lu_cmb_origens.Visible = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reloads the remote printers from the database into so.CDIMP_REMOTA on every call.
        /// cel_emitir_lista later finds the chosen printer in that list, and the Page_EmitirConta
        /// step requires it to have at least one entry.
        /// </summary>
        private void cel_carregar_combo_imp_remotas()
        {
            try
            {
                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                so.CDIMP_REMOTA = so.FacadeBO.comandaBO.GetCDIMP_REMOTA();

                cel_ddp_impressora_remota.Items.Clear();
                cel_ddp_impressora_remota.DataSource = so.CDIMP_REMOTA;
                cel_ddp_impressora_remota.DataTextField = "DESCRICAO";
                cel_ddp_impressora_remota.DataValueField = "CODIMP_REMOTA";
                cel_ddp_impressora_remota.DataBind();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion


        #region CARREGAR MAPA MESA
        /// <summary>
        /// Draws every table as an image and label in a table that has four cells per row. The
        /// image depends on the status column. Exceptions are swallowed, so the panel may stay
        /// empty.
        /// </summary>
        private void cms_carregar_todas_mesas()
        {
            try
            {
                cms_div_mapa_mesa_todos_status.Controls.Clear();
                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                // The result has two columns per row, code and status. That is why the row count
                // is Length / 2: for example, ten tables give Length 20 and ten loop passes.
                string[,] results = so.FacadeBO.comandaBO.GetCodComandasTodas();
                Table table = new Table();
                int i = 0;
                TableRow tableRow = new TableRow();
                cms_div_mapa_mesa_todos_status.Controls.Add(table);
                for (int rows = 0; rows < (results.Length / 2); rows++)
                {

                    // i counts cells in the current row. At 1 a new row starts, and at 4 the
                    // counter returns to 0, so items 1 to 4 share a row and item 5 opens the next
                    // one.
                    i++;
                    if (i == 1)
                    {
                        tableRow = new TableRow();
                        table.Rows.Add(tableRow);
                    }
                    else if (i == 4)
                    {
                        i = 0;
                    }
                    HtmlGenericControl gnrc = new HtmlGenericControl("div");
                    HtmlGenericControl gnrcBR = new HtmlGenericControl("br");
                    HtmlGenericControl lbl = new HtmlGenericControl("label");
                    HtmlImage img = new HtmlImage();
                    img.Attributes["height"] = "35px";
                    img.Attributes["width"] = "35px";
                    string stat = results[rows, 1];

                    // Status "1" shows the occupied image and "3" the billing image; any other
                    // value shows the open image. The same codes are used for linked comandas in
                    // cms_carregar_mesas_comandas.
                    switch (stat)
                    {
                        case "1":
                            img.Src = "Images/status_mesa_ocupada_60_60.gif";
                            break;
                        case "3":
                            img.Src = "Images/status_mesa_cobranca_57_59.gif";
                            break;
                        default:
                            img.Src = "Images/status_mesa_aberta_60_60.gif";
                            break;
                    }
                    lbl.InnerText = results[rows, 0];
                    gnrc.Controls.Add(img);
                    gnrc.Controls.Add(gnrcBR);
                    gnrc.Controls.Add(lbl);
                    gnrc.Attributes["class"] = "ImagemMapaMesa";
                    TableCell tableCell = new TableCell();
                    tableCell.Controls.Add(gnrc);
                    tableRow.Cells.Add(tableCell);

                }
                cms_qtde_mesa_todos_status.Text = "Mesas: " + (results.Length / 2).ToString();

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same four-per-row layout, fed by a one-column array of table codes that can all be used,
        /// each drawn with the open image.
        /// </summary>
        private void cms_carregar_mesas_disponiveis()
        {
            try
            {
                cms_div_mapa_mesa_disponivel.Controls.Clear();
                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                string[] results = so.FacadeBO.comandaBO.GetCodComandasDisponiveis();
                Table table = new Table();
                int i = 0;
                TableRow tableRow = new TableRow();
                cms_div_mapa_mesa_disponivel.Controls.Add(table);
                for (int rows = 0; rows < results.Length; rows++)
                {

                    i++;
                    if (i == 1)
                    {
                        tableRow = new TableRow();
                        table.Rows.Add(tableRow);
                    }
                    else if (i == 4)
                    {
                        i = 0;
                    }

                    HtmlGenericControl gnrc = new HtmlGenericControl("div");
                    HtmlGenericControl gnrcBR = new HtmlGenericControl("br");
                    HtmlGenericControl lbl = new HtmlGenericControl("label");

                    HtmlImage img = new HtmlImage();
                    img.Src = "Images/status_mesa_aberta_60_60.gif";
                    img.Attributes["height"] = "35px";
                    img.Attributes["width"] = "35px";
                    lbl.InnerText = results[rows];
                    gnrc.Controls.Add(img);
                    gnrc.Controls.Add(gnrcBR);
                    gnrc.Controls.Add(lbl);
                    gnrc.Attributes["class"] = "ImagemMapaMesa";
                    TableCell tableCell = new TableCell();
                    tableCell.Controls.Add(gnrc);

                    tableRow.Cells.Add(tableCell);

                }
                cms_qtde_mesa_disponivel.Text = "Mesas: " + (results.Length).ToString();

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same layout for tables that are in use, each drawn with the occupied image.
        /// </summary>
        private void cms_carregar_mesas_ocupadas()
        {
            try
            {
                cms_div_mapa_mesa_ocupada.Controls.Clear();
                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                string[] results = so.FacadeBO.comandaBO.GetCodComandasEmUso();
                Table table = new Table();
                int i = 0;
                TableRow tableRow = new TableRow();
                cms_div_mapa_mesa_ocupada.Controls.Add(table);
                for (int rows = 0; rows < results.Length; rows++)
                {

                    i++;
                    if (i == 1)
                    {
                        tableRow = new TableRow();
                        table.Rows.Add(tableRow);
                    }
                    else if (i == 4)
                    {
                        i = 0;
                    }
                    HtmlGenericControl gnrc = new HtmlGenericControl("div");
                    HtmlGenericControl gnrcBR = new HtmlGenericControl("br");
                    HtmlGenericControl lbl = new HtmlGenericControl("label");
                    HtmlImage img = new HtmlImage();
                    img.Src = "Images/status_mesa_ocupada_60_60.gif";
                    img.Attributes["height"] = "35px";
                    img.Attributes["width"] = "35px";
                    lbl.InnerText = results[rows];
                    gnrc.Controls.Add(img);
                    gnrc.Controls.Add(gnrcBR);
                    gnrc.Controls.Add(lbl);
                    gnrc.Attributes["class"] = "ImagemMapaMesa";
                    TableCell tableCell = new TableCell();
                    tableCell.Controls.Add(gnrc);
                    tableRow.Cells.Add(tableCell);

                }
                cms_qtde_mesa_ocupada.Text = "Mesas: " + (results.Length).ToString();

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same layout for tables in billing, each drawn with the billing image. cel_emitir_lista
        /// puts a table in this group by setting status 3 after the bill prints.
        /// </summary>
        private void cms_carregar_mesas_cobranca()
        {
            try
            {
                cms_div_mapa_mesa_cobranca.Controls.Clear();
                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                string[] results = so.FacadeBO.comandaBO.GetCodComandasEmCobranca();
                Table table = new Table();
                int i = 0;
                TableRow tableRow = new TableRow();
                cms_div_mapa_mesa_cobranca.Controls.Add(table);
                for (int rows = 0; rows < results.Length; rows++)
                {
                    i++;
                    if (i == 1)
                    {
                        tableRow = new TableRow();
                        table.Rows.Add(tableRow);
                    }
                    else if (i == 4)
                    {
                        i = 0;
                    }
                    HtmlGenericControl gnrc = new HtmlGenericControl("div");
                    HtmlGenericControl gnrcBR = new HtmlGenericControl("br");
                    HtmlGenericControl lbl = new HtmlGenericControl("label");
                    HtmlImage img = new HtmlImage();
                    img.Src = "Images/status_mesa_cobranca_57_59.gif";
                    img.Attributes["height"] = "35px";
                    img.Attributes["width"] = "35px";
                    lbl.InnerText = results[rows];
                    gnrc.Controls.Add(img);
                    gnrc.Controls.Add(gnrcBR);
                    gnrc.Controls.Add(lbl);
                    gnrc.Attributes["class"] = "ImagemMapaMesa";
                    TableCell tableCell = new TableCell();
                    tableCell.Controls.Add(gnrc);
                    tableRow.Cells.Add(tableCell);

                }
                cms_qtde_mesa_cobranca.Text = "Mesas: " + (results.Length).ToString();

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Idle tables come back with two columns. The label shows the table code, a line break and
        /// then the second column's value. The count again divides Length by 2.
        /// </summary>
        private void cms_carregar_mesas_ociosas()
        {
            try
            {
                cms_div_mapa_mesa_ociosa.Controls.Clear();
                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                string[,] results = so.FacadeBO.comandaBO.GetCodComandasOciosas();
                Table table = new Table();
                int i = 0;
                TableRow tableRow = new TableRow();
                cms_div_mapa_mesa_ociosa.Controls.Add(table);
                for (int rows = 0; rows < (results.Length / 2); rows++)
                {

                    i++;
                    if (i == 1)
                    {
                        tableRow = new TableRow();
                        table.Rows.Add(tableRow);
                    }
                    else if (i == 4)
                    {
                        i = 0;
                    }
                    HtmlGenericControl gnrc = new HtmlGenericControl("div");
                    HtmlGenericControl gnrcBR = new HtmlGenericControl("br");
                    HtmlGenericControl lbl = new HtmlGenericControl("label");
                    HtmlImage img = new HtmlImage();
                    img.Src = "Images/status_mesa_ociosa_61_61.gif";
                    img.Attributes["height"] = "35px";
                    img.Attributes["width"] = "35px";
                    lbl.InnerText = results[rows, 0] + "\r\n";
                    lbl.InnerText += results[rows, 1];
                    gnrc.Controls.Add(img);
                    gnrc.Controls.Add(gnrcBR);
                    gnrc.Controls.Add(lbl);
                    gnrc.Attributes["class"] = "ImagemMapaMesa";
                    TableCell tableCell = new TableCell();
                    tableCell.Controls.Add(gnrc);
                    tableRow.Cells.Add(tableCell);

                }
                cms_qtde_mesa_ociosa.Text = "Mesas: " + (results.Length / 2).ToString();

            }
            catch (Exception)
            {
            }
        }

        #endregion


        #region CARREGAR CONSULTA MESA
        /// <summary>
        /// Fills the table-query screen. It fetches the main and auxiliary items, sorts them by the
        /// chosen field and direction, works out couvert and consumption, adds synthetic lines for
        /// them, shows the totals and draws one disabled button per item. Exceptions are rethrown
        /// to cmc_consultar_mesa, which shows the generic error panel.
        /// </summary>
        private void cim_carregar_itens_mesa(int codMesa)
        {
            // Quantity given to the synthetic couvert and consumption lines.
            int multiplicador = 1;
            try
            {
                List<CMTCOMANDAVDA> lstItems = new List<CMTCOMANDAVDA>();
                List<CMTCOMANDAVDAAUX> lstItemsAux = new List<CMTCOMANDAVDAAUX>();

               
                ContainerItens.Controls.Clear();
                ContainerItensAuxiliares.Controls.Clear();

                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;


                so.FacadeBO.comandaBO.GetItemsByCODCOMANDA(codMesa, out lstItems, out lstItemsAux );


                List<CMTCOMANDAVDA> lstItemsOrdenados = null;
                List<CMTCOMANDAVDAAUX> lstItemsAuxOrdenados = null;


                // The sort field is kept as the clicked button's caption in a hidden field, so
                // changing a button's Text changes which branch applies. The active button is
                // drawn green.
                if (client_session_campo_ordenacao.Value == btnProduto.Text)
                {
                    
                    // Ordena pelo nome do produto.
                   
                     var list = lstItems.OrderBy(item => item.DESCRNF);

                    // "D" reverses the whole ascending sequence, so ties are broken in reverse
                    // too. Any other value, including empty, keeps ascending order.
                    if (client_session_tipo_ordenacao.Value == "D")
                    {
                        lstItemsOrdenados = list.Reverse().ToList();
                    }
                    else
                    {
                        lstItemsOrdenados = list.ToList();
                    }


                    var listaux =lstItemsAux.OrderBy(item => item.DESCRNF);

                    if (client_session_tipo_ordenacao.Value == "D")
                    {
                        lstItemsAuxOrdenados = listaux.Reverse().ToList();
                    }
                    else
                    {
                        lstItemsAuxOrdenados = listaux.ToList();
                    }

                    btnProduto.ForeColor = Color.Green;
                    btnHora.ForeColor = Color.Black;
                }
                else
                {
                    // Ordena primeiramente pela data, depois pelas horas e por ultimo pelo nome do produto
                    var list = lstItems.OrderBy(item => item.DATA)
                                       .ThenBy(item => item.HORA)
                                       .ThenBy(item => item.DESCRNF);

                    if (client_session_tipo_ordenacao.Value == "D")
                    {
                        lstItemsOrdenados = list.Reverse().ToList();
                    }
                    else
                    {
                        lstItemsOrdenados = list.ToList();
                    }

                    var listaux = lstItemsAux.OrderBy(item => item.DATA)
                                       .ThenBy(item => item.HORA)
                                       .ThenBy(item => item.DESCRNF);


                    if (client_session_tipo_ordenacao.Value == "D")
                    {
                        lstItemsAuxOrdenados = listaux.Reverse().ToList();
                    }
                    else
                    {
                        lstItemsAuxOrdenados = listaux.ToList();
                    }


                    btnProduto.ForeColor = Color.Black;
                    btnHora.ForeColor = Color.Green;
                }


                // Couvert and consumption barcode lines already stored on the table are left out
                // of this sum, so they are not counted again in the base that
                // calcularConsumacaoCouvert receives.
                decimal vlrTotalSemConsumacaoCouvert = 0;

                foreach (CMTCOMANDAVDA cdj in lstItemsOrdenados)
                {
                    if ((cdj.CODBARRA != so.PARAM_SOLUS.Geral.CodBarraProdComplemCouvert) &&
                           cdj.CODBARRA != so.PARAM_SOLUS.Geral.CodBarraProdComplementaConsumacao)
                    {
                        vlrTotalSemConsumacaoCouvert += (cdj.VLRTOTAL.HasValue ? cdj.VLRTOTAL.Value : 0);
                    }
                }

                //calcular consumacao e couvert.
                mdValoresCalculo mdVlrCalc = new mdValoresCalculo(
                                    so.PARAM_SOLUS.PdvGeral.UsaConsumacao
                                    , so.PARAM_SOLUS.PdvGeral.IncluirCouvertConsumacao
                                    , codMesa
                                    , vlrTotalSemConsumacaoCouvert);


                // The call fills in the calculated couvert and consumption fields and pagaCouvert
                // on mdVlrCalc, which the next steps and ExibeTotalComanda read.
                so.FacadeBO.comandaBO.calcularConsumacaoCouvert(mdVlrCalc);


                // A couvert line is added only when a positive value was calculated, the couvert
                // product was found when the package loaded, and the calculation says couvert is
                // paid. It appears only for display and has no price.
                if ((mdVlrCalc.vlrCouvertCalculado > 0) && (so.ProdCouvert != null) && (mdVlrCalc.pagaCouvert == true))
                {
                    CMTCOMANDAVDA cmPcClt = new CMTCOMANDAVDA();
                    cmPcClt.DESCRNF = so.ProdCouvert.DescricaoPDV;
                    cmPcClt.QTDE = multiplicador;
                    cmPcClt.UNIDADE = so.ProdCouvert.Unidade;
                    cmPcClt.CODBARRA = so.ProdCouvert.CodBarra;
                    cmPcClt.HORA = DateTime.Now.TimeOfDay;
                    // The synthetic lines share so.idCouvCons as their ID, and the drawing loop
                    // colours items with that ID orange.
                    cmPcClt.ID = so.idCouvCons;


                    lstItemsOrdenados.Insert(0, cmPcClt);
                }

                if ((mdVlrCalc.vlrConsumacaoCalculado > 0) && (so.ProdConsumacao != null))
                {
                    CMTCOMANDAVDA cmPcClt = new CMTCOMANDAVDA();
                    cmPcClt.DESCRNF = so.ProdConsumacao.DescricaoPDV;
                    cmPcClt.QTDE = multiplicador;
                    cmPcClt.UNIDADE = so.ProdConsumacao.Unidade;
                    cmPcClt.CODBARRA = so.ProdConsumacao.CodBarra;
                    cmPcClt.HORA = DateTime.Now.TimeOfDay;
                    cmPcClt.ID = so.idCouvCons;

                   
                    // Inserted at position 0 after the couvert line, so when both are present the
                    // consumption line comes first and couvert second, ahead of the sorted items.
                    lstItemsOrdenados.Insert(0, cmPcClt);
                }


                // The hidden client_session_container_visible field chooses whether the main or
                // the auxiliary list is visible; the other list is still built but hidden with
                // display:none.
                if (client_session_container_visible.Value == ContainerItensAuxiliares.ID)
                {
                    ContainerItensAuxiliares.Style.Value = null;
                    ContainerItens.Style.Value = "display:none";
                }
                else
                {
                    ContainerItens.Style.Value = null;
                    ContainerItensAuxiliares.Style.Value = "display:none";
                }


                NumeroMesa.Text = "Mesa: " + codMesa.ToString();
                // The item count includes the synthetic couvert and consumption lines and the
                // auxiliary items.
                QtdeItens.Text = "Itens: " + (lstItemsOrdenados.Count + lstItemsAuxOrdenados.Count).ToString(); 

                // DescontoComanda returns 0 on any failure, so the totals can still be shown when
                // no discount data can be read.
                decimal desconto = DescontoComanda(codMesa, so);


                ExibeTotalComanda(desconto, vlrTotalSemConsumacaoCouvert, mdVlrCalc, so.PARAM_SOLUS.Geral.DigitsValor);

                if (so.PONTOVENDA != null)
                {
                    this.Origem.InnerText = "Origem: " + so.PONTOVENDA.DESCRICAO;
                }
                else
                {
                    DivOrigem.Visible = false;
                }

                foreach (CMTCOMANDAVDA cmp in lstItemsOrdenados)
                {
                   
                    HtmlGenericControl dv = new HtmlGenericControl("div"); 
                    HtmlButton btn = new HtmlButton();
                    Label lblHora = new Label();
                    Label lblQtde = new Label();
                    Label preco = new Label();
                    Label lblCodbarra = new Label();

                    btn.Disabled = true;
                    Table table = new Table();
                    table.HorizontalAlign = HorizontalAlign.Right;
                    table.Width = new Unit(238);
                    TableRow tlRow = new TableRow();
                    TableCell tlHora = new TableCell();
                    tlHora.HorizontalAlign = HorizontalAlign.Right;
                    TableCell tlQtde = new TableCell();
                    tlQtde.HorizontalAlign = HorizontalAlign.Left;
                    TableCell tlPreco = new TableCell();
                    tlPreco.HorizontalAlign = HorizontalAlign.Right;
                    TableCell tlCodBarra = new TableCell();
                    tlCodBarra.HorizontalAlign = HorizontalAlign.Left;
                    
                    dv.Attributes["class"] = "DivMenuButtonProduto";
                    btn.InnerText = cmp.DESCRNF.GetValueOrDefault();

                    // Lines whose ID equals so.idCouvCons, meaning the synthetic couvert and
                    // consumption rows, are drawn with the orange style.
                    btn.Attributes["class"] = cmp.ID == so.idCouvCons  ? "MobileMenuButtonProdutoOrange": "MobileMenuButtonProduto";

                    lblHora.Attributes["class"] = "MobileLabelMenor";
                    lblQtde.Attributes["class"] = "MobileLabelMenor";
                    preco.Attributes["class"] = "MobileLabelMenor";
                    lblCodbarra.CssClass = "MobileLabelMenorBlue";

                    // Shows only hours and minutes as two digits each, for example "09:05". A
                    // missing HORA is shown as "00:00".
                    lblHora.Text = cmp.HORA.GetValueOrDefault().Hours.ToString("00") + ":" + cmp.HORA.GetValueOrDefault().Minutes.ToString("00");
                    // The quantity is rounded to the configured number of quantity decimals and
                    // the price to the configured price decimals. The price is left blank when the
                    // ExibePrecoVenda setting is off.
                    lblQtde.Text = cmp.UNIDADE.GetValueOrDefault() + " " + Math.Round(cmp.QTDE.GetValueOrDefault(), so.PARAM_SOLUS.Geral.DigitsQtde).ToString();
                    preco.Text = Properties.Settings.Default.ExibePrecoVenda ? Math.Round(cmp.PRECOVENDA.GetValueOrDefault(), so.PARAM_SOLUS.Geral.DigitsPrecoVenda).ToString() : "";
                    lblCodbarra.Text = cmp.CODBARRA.GetValueOrDefault();

                    tlHora.Controls.Add(lblHora);
                    tlQtde.Controls.Add(lblQtde);
                    tlPreco.Controls.Add(preco);
                    tlCodBarra.Controls.Add(lblCodbarra);

                    tlHora.Width = new Unit(50);
                    tlQtde.Width = new Unit(70);
                    tlPreco.Width = new Unit(70);
                    tlCodBarra.Width = new Unit(70);

                    // Cells are added in the order barcode, quantity, price, time, which differs
                    // from the order in which they were created.
                    tlRow.Cells.Add(tlCodBarra);
                    tlRow.Cells.Add(tlQtde);
                    tlRow.Cells.Add(tlPreco);
                    tlRow.Cells.Add(tlHora);
                    table.Rows.Add(tlRow);
                    dv.Controls.Add(btn);
                    dv.Controls.Add(table);
                    ContainerItens.Controls.Add(dv);
                }


                foreach (CMTCOMANDAVDAAUX cmp in lstItemsAuxOrdenados)
                {
                    HtmlGenericControl dv = new HtmlGenericControl("div");
                    HtmlButton btn = new HtmlButton();
                    Label lblHora = new Label();
                    Label lblQtde = new Label();
                    Label precoAux = new Label();
                    Label lblCodbarra = new Label();

                    Table table = new Table();
                    table.HorizontalAlign = HorizontalAlign.Right;
                    table.Width = new Unit(238);

                    btn.Disabled = true;
                    TableRow tlRow = new TableRow();
                    TableCell tlHora = new TableCell();
                    tlHora.HorizontalAlign = HorizontalAlign.Right;
                    TableCell tlQtde = new TableCell();
                    tlQtde.HorizontalAlign = HorizontalAlign.Left;
                    TableCell tlPreco = new TableCell();
                    tlPreco.HorizontalAlign = HorizontalAlign.Right;
                    TableCell tlCodBarra = new TableCell();
                    tlCodBarra.HorizontalAlign = HorizontalAlign.Left;

                    dv.Attributes["class"] = "DivMenuButtonProduto";
                    btn.InnerText = cmp.DESCRNF.GetValueOrDefault();
                    btn.Attributes["class"] = "MobileMenuButtonProduto";
                    lblHora.Attributes["class"] = "MobileLabelMenor";
                    lblQtde.Attributes["class"] = "MobileLabelMenor";
                    precoAux.Attributes["class"] = "MobileLabelMenor";
                    lblCodbarra.CssClass = "MobileLabelMenorBlue";

                    lblHora.Text = cmp.HORA.GetValueOrDefault().Hours.ToString("00") + ":" + cmp.HORA.GetValueOrDefault().Minutes.ToString("00");
                    // Auxiliary items use fixed two-decimal formats, with an "R$" prefix on the
                    // price, instead of the configured decimal counts used for main items.
                    lblQtde.Text = cmp.UNIDADE.GetValueOrDefault() + " " + cmp.QTDE.GetValueOrDefault().ToString("#,##0.00");
                    precoAux.Text = Properties.Settings.Default.ExibePrecoVenda ? cmp.PRECOVENDA.GetValueOrDefault().ToString("R$ #,##0.00") : "";
                    lblCodbarra.Text = cmp.CODBARRA.GetValueOrDefault();

                    tlHora.Controls.Add(lblHora);
                    tlQtde.Controls.Add(lblQtde);
                    tlPreco.Controls.Add(precoAux);
                    tlCodBarra.Controls.Add(lblCodbarra);

                    
                    tlHora.Width = new Unit(50);
                    tlQtde.Width = new Unit(70);
                    tlPreco.Width = new Unit(70);
                    tlCodBarra.Width = new Unit(70);

                    tlRow.Cells.Add(tlCodBarra);
                    tlRow.Cells.Add(tlQtde);
                    tlRow.Cells.Add(tlPreco);
                    tlRow.Cells.Add(tlHora);
                    table.Rows.Add(tlRow);
                    dv.Controls.Add(btn);
                    dv.Controls.Add(table);
                    ContainerItensAuxiliares.Controls.Add(dv);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Shows discount, couvert, consumption, subtotal and total. With items 100, couvert 10,
        /// consumption 0 and discount 5, the total is 105, and since that differs from 100,
        /// "Subtotal: 100" is shown. With no couvert, consumption or discount, the total equals the
        /// items sum and the subtotal label is hidden.
        /// </summary>
        private void ExibeTotalComanda(decimal desconto, decimal vlrTotalCouvCons, 
   mdValoresCalculo calculoComanda, int digitosValor){
                
           
            decimal vlrTotalSemConsCouvert = vlrTotalCouvCons;

            // Couvert and consumption are rounded to the value decimal count before they are shown
            // and added, so the total uses the same rounded figures as the labels.
            decimal vlrCalculadoCouvert = Math.Round(calculoComanda.vlrCouvertCalculado, digitosValor);
            decimal vlrCalculadoConsumacao = Math.Round(calculoComanda.vlrConsumacaoCalculado, digitosValor);

            if (desconto > 0) { 
                lblDesc.Visible=true;
                lblDesc.Text="Desconto: "+Math.Round(desconto, digitosValor).ToString();
            }
            else {
                lblDesc.Visible=false;
                lblDesc.Text = "";
            }
            if (vlrCalculadoCouvert > 0)
            {
                lblCouvert.Visible = true;
                lblCouvert.Text = "Couvert: " +vlrCalculadoCouvert.ToString();
            }
            else
            {
                lblCouvert.Visible = false;
                lblCouvert.Text="";
            }
            
            if(vlrCalculadoConsumacao>0){
                lblConsumacao.Visible=true;
                lblConsumacao.Text = "Consum.: " + vlrCalculadoConsumacao.ToString();
            }
            else{
                lblConsumacao.Visible = false;
                lblConsumacao.Text="";
            }
            
            // The total is the item sum plus rounded couvert and consumption minus the discount.
            // If couvert and discount cancel each other out exactly, the subtotal label stays
            // hidden even though both of them are shown.
            vlrTotalCouvCons =vlrTotalCouvCons +
                                vlrCalculadoCouvert +
                                vlrCalculadoConsumacao -
                                desconto;

            if (vlrTotalCouvCons != vlrTotalSemConsCouvert) { 
                lblSubTotal.Visible=true;
                lblSubTotal.Text = "Subtotal: " + Math.Round(vlrTotalSemConsCouvert, digitosValor).ToString();
            }
            else {
                lblSubTotal.Text = "";
                lblSubTotal.Visible=false;
            }
                   

            // Only the components are rounded; the final total and the items sum are printed
            // without further rounding.
            lblValorTotal.Text="Total: "+vlrTotalCouvCons.ToString();
        
        }


        /// <summary>
        /// Reads the discount from column index 3 of the first row of the first table returned for
        /// the comanda and rounds it to the value decimal count. It returns 0 when there is no
        /// table or no row, or when the cast fails, for example on a database null.
        /// </summary>
        private static decimal DescontoComanda(int codMesa, SessionObject so)
        {
            decimal vlrTotalDesconto;

            vlrTotalDesconto = 0;
                
                try{
                    DataSet dsValores = so.FacadeBO.comandaBO.getValoresPadraoByCodComanda(codMesa);

                    if (dsValores.Tables.Count > 0)
                    {
                        if (dsValores.Tables[0].Rows.Count > 0)
                        {
                            vlrTotalDesconto = Math.Round((decimal)dsValores.Tables[0].Rows[0][3], so.PARAM_SOLUS.Geral.DigitsValor);

                        }

                    }
                }
                catch{
                    vlrTotalDesconto = 0;
                } 
       return vlrTotalDesconto;
        }




        /// <summary>
        /// Only sets the panel id; the caller decides whether to also request a client page change.
        /// </summary>
        private void DirecionarMenuPrincipal()
        {
            client_session_page.Value = Page_Menu_Principal;
        }

        #endregion

        #region ABOUT PAGE

        /// <summary>
        /// Puts the assembly version in the page title and login label and fills the about panel.
        /// It runs on every page load while the app is active.
        /// </summary>
        public AssemblyInformation about_carregar_Info_app()
        {
            AssemblyInformation ai = new AssemblyInformation();

            //Atribuir titulo da aplicação
            this.Page.Title = "MOBCOM versão " + ai.Version;
            lu_lbl_versao.InnerText = "versão " + ai.Version;

            #region ABOUT

            about_AssemblyTitle.InnerText = ai.AsmName;

            about_AssemblyDescription.InnerText = ai.Description;

            about_AssemblyCompany.InnerText = ai.Company;

            about_version.InnerText = ai.Version;

            about_AssemblyCopyright.InnerText = ai.Copyright;

            about_contato.InnerText = ai.Fone;

            #endregion

            return ai;
        }

        #endregion

        #region TELA COMPAREÇA REALIZAR PEDIDO 1
        /// <summary>
        /// Creates one button per product observation, each inside a div whose id embeds a 1-based
        /// counter and the observation code. It also writes the div ids, separated by "&lt;#&gt;",
        /// to cpoi_var_lst_observacao_ids for client scripts. Exceptions are swallowed.
        /// </summary>
        private void cpoi_carregar_observacao_produto()
        {
            try
            {
                SessionObject so = Globals.GetSessionObject(Session);

                cpoi_div_observacoes.Controls.Clear();

                List<CDOBSERVACAOPROD> lstObsProd = so.CDOBSERVACAOPROD;

                int i = 1;

                cpoi_var_lst_observacao_ids.Value = "";

                foreach (CDOBSERVACAOPROD o in lstObsProd)
                {
                    HtmlGenericControl div = new HtmlGenericControl("div");
                    HtmlInputButton btnAdd = new HtmlInputButton();

                    //Definir Id do DIV e do Botao que ira adicionar a observação 

                    btnAdd.ID = "cpoi_btn_obs_" + i.ToString() + "_codobsprod_" + o.CODOBSPROD;
                    div.ID = "cpoi_div_obs_" + i.ToString() + "_codobsprod_" + o.CODOBSPROD;

                    //Definir o descriçao do botão
                    btnAdd.Value = o.DESCRICAO;
                    //Atribuir função que sera executa ao clicar
                    btnAdd.Attributes["onclick"] = "cpoi_adicionar_obs('" + btnAdd.ID + "');";
                    btnAdd.Attributes["class"] = "MobileMenuButton";
                    btnAdd.Style.Add("width", "100%");


                    div.Attributes["class"] = "DivMenuButton";


                    //Adicionar botao no DIV
                    div.Controls.Add(btnAdd);

                    //Adicionar DIV no container
                    cpoi_div_observacoes.Controls.Add(div);

                    cpoi_var_lst_observacao_ids.Value += div.ID + "<#>";

                    i = i + 1;
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Builds the product catalog. Each product becomes a hidden div with its description,
        /// barcode and unit, and an alphabet header div goes before the first product that starts
        /// with each letter. The header ids and letters are published in hidden fields for the
        /// letter keyboard. Exceptions are swallowed.
        /// </summary>
        private void cpmp_carregar_produtos_consulta()
        {
            try
            {
                //Limpar todos objetos Controls do DIV
                cppgg_div_produtos.Controls.Clear();


                //Obtem os dados das variaveis de sessão;
                SessionObject so = Globals.GetSessionObject(Session);
                List<CDPRODUTOS> lstProduto = so.CDPRODUTOS;

                //Armazenar as letras que foram criadas os eventos onclick que armazenam as posições no DIV 
                //para quaso o usuario clique em uma letra a tela role até a posição inicial dos registros daquela letra
                //#### é uma variavel de controle para saber se ja foi criado o evento para letra passada
                List<string> lstCtrID = new List<string>();
                List<string> lstIDs = new List<string>();
                List<string> lstTecladoLetras = dft_get_array_letras_default_teclado();

                //Id do produto. Usado para definir o ID dos botoes de produtos do cardapio
                int idprod = 0;

                // The count is taken from the whole session list, whether or not every product is
                // drawn.
                cppgg_lbl_itens_count.InnerText = "Registros: " + so.CDPRODUTOS.Count;

                foreach (CDPRODUTOS prod in lstProduto)
                {
                    //Criar Div que sera adicionado no element #cppgg_div_produtos
                    HtmlGenericControl div = new HtmlGenericControl("div"); //RootDiv
                    div.Attributes["class"] = "DivMenuButtonProduto";

                    //Criar o botao do produto, qual ira definir o codigo do produto, de barras, e unidade
                    Label btn = new Label();

                    //Tabela utilizada para organizar as informações do botao do produto
                    HtmlTable table = new HtmlTable();
                    HtmlTableRow tableRow = new HtmlTableRow();
                    HtmlTableCell tableCellLugarMesa = new HtmlTableCell();
                    HtmlTableCell tableCellCodBarra = new HtmlTableCell();
                    HtmlTableCell tableCellUnidade = new HtmlTableCell();

                    //Labels utilizada para informar o usuario o que o respectivo botao (celula da tabela contem)
                    Label lblQtde = new Label();

                    //Armazenar Label Qtde do produto
                    Label lblCodBarra = new Label();

                    //Armazenar Label unidade do produto
                    Label lblUnidade = new Label();

                    // An empty DESCRNF would make Substring throw, and the catch below would then
                    // leave the catalog built only up to that product.
                    String letraInicialDescricaoProduto = prod.DESCRNF.Substring(0, 1).ToLower();

                    //Verificar se ja foi criado esta letra caso contrario criar agora
                    if (!lstCtrID.Exists(delegate (String letra)
                                            {
                                                return letra.Equals(letraInicialDescricaoProduto) == true;
                                            }))
                    {
                        //Container
                        HtmlGenericControl divLetter = new HtmlGenericControl("div"); //RootDiv

                        //Label da letra inicial do produto
                        Label lblLetter = new Label();
                        lblLetter.CssClass = "AppNameLabel";
                        divLetter.Attributes["class"] = "DivDetalhe";

                        bool adicionarLetra = true;

                        // Letters a to z (and "#") get their own header. Any other first
                        // character, such as a digit, falls under a single shared "#" header. For
                        // example, "1ª dose" creates "#" if it is missing, and a later "2 pães"
                        // skips it because "#" already exists.
                        if (lstTecladoLetras.Exists(delegate (String letra) { return letra == letraInicialDescricaoProduto; }))
                        {
                            if ((letraInicialDescricaoProduto == "#") && lstCtrID.Exists(delegate (String letra) { return letra == "#"; }))
                            {
                                adicionarLetra = false;
                            }
                            // Variavel lblLetter receber a letra inicial da variavel letraInicialDescricaoProduto
                            else { lblLetter.Text = letraInicialDescricaoProduto.ToUpper(); }
                        }
                        else
                        {
                            //Verificar se ja foi criado esta letra caso contrario criar agora
                            if (!lstCtrID.Exists(delegate (String letra) { return letra == "#"; }))
                            {
                                // Variavel lblLetter receber a letra inicial que sera '#'
                                lblLetter.Text = "#";
                            }
                            else
                            {
                                adicionarLetra = false;
                            }
                        }

                        if (adicionarLetra)
                        {
                            //Adicionar nova letra inicial na lista
                            lstCtrID.Add(lblLetter.Text.ToLower());

                            //Atribuir id no divLetter
                            divLetter.ID = ("cppgg_pesq_letra_" + lblLetter.Text).ToLower();

                            //Atribuir como não visivel
                            divLetter.Style["display"] = "none";

                            //Adicionar evento onclick
                            divLetter.Attributes["onclick"] = "CarregarTecladoPesquisaByLetra();";

                            //Adicionar id na lista de ids
                            lstIDs.Add(divLetter.ID);

                            //Adicionar label no div
                            divLetter.Controls.Add(lblLetter);

                            //Adicionar Div no element #cppgg_div_produtos
                            cppgg_div_produtos.Controls.Add(divLetter);
                        }
                    }



                    // Aplica classe nos labels
                    lblQtde.CssClass = "MobileLabelMenor";
                    lblCodBarra.CssClass = "MobileLabelMenorBlue";
                    lblUnidade.CssClass = "MobileLabelMenor";

                    // Aplica classe na tabela
                    table.Attributes["class"] = "MobileTableProduto";

                    //Adicionar linha na tabela
                    table.Rows.Add(tableRow);

                    //Adicionar cellula na table row
                    tableRow.Cells.Add(tableCellLugarMesa);
                    tableRow.Cells.Add(tableCellCodBarra);
                    tableRow.Cells.Add(tableCellUnidade);

                    lblUnidade.Text = prod.UNIDADE;
                    lblCodBarra.Text = prod.CODBARRA.GetValueOrDefault();
                    lblQtde.Text = 0.ToString(" #,##0.00");

                    //Atribuir um tamanho na celula da tabela
                    tableCellLugarMesa.Width = "70px";
                    tableCellLugarMesa.Style["text-align"] = "left";
                    tableCellLugarMesa.Controls.Add(lblCodBarra);
                    //Atribuir um tamanho na celula da tabela
                    tableCellCodBarra.Width = "70px";
                    //Atribuir alinhamento a direta da label
                    tableCellCodBarra.Style["text-align"] = "left";
                    tableCellCodBarra.Controls.Add(lblUnidade);
                    //Atribuir um tamanho na celula da tabela
                    tableCellUnidade.Width = "70px";
                    //Atribuir alinhamento a direta da label
                    tableCellUnidade.Style["text-align"] = "right";

                    //Atribuir identificador obrigatorio para acessar descrição e unidade do produto
                    //Definindo os IDs dos elementos
                    string idFormato = "cppgg_" + "{0}" + "_produto_id_" + (idprod++).ToString() + "_codbarra_" + prod.CODBARRA + "_idx_" + 0.ToString() + "_frac_" + (prod.PERMFRACIONAR == "S" ? "true" : "false");
                    div.ID = string.Format(idFormato, "div");
                    // Product divs start hidden, and the client decides which ones to show.
                    div.Style["display"] = "none";
                    btn.ID = string.Format(idFormato, "btn");
                    lblQtde.ID = string.Format(idFormato, "lblun");

                    //Atribuir a label o nome do produto
                    btn.Text = prod.DESCRNF;
                    btn.Width = new Unit("235");
                    btn.Style["overflow"] = "hidden";
                    btn.Attributes["class"] = "MobileMenuButtonProduto";

                    // Atribuir onclick no div em vez do botão.
                    div.Attributes["onclick"] = "cppgg_btn_produto_onclick('" + div.ID + "')";

                    //Armazenar o botao na DIV criada acima
                    div.Controls.Add(btn);

                    //Adicionar a tabela dentro do DIV criado acima
                    div.Controls.Add(table);

                    //Adicionar na div principal do produto(#cppgg_div_produtos);
                    cppgg_div_produtos.Controls.Add(div);
                }



                StringBuilder sb = new StringBuilder();
                lstIDs.ForEach(delegate (String id) { sb.Append(id + "<#>"); });
                cpppgg_var_lst_letra_ids.Value = sb.ToString();

                //Registrar no ClientSide as letras utilizadas para dar scroll na lista de do produto
                if (lstCtrID.Count > 0)
                {
                    // The letter list ends with a trailing "<#>", in the same style as the record
                    // separators used elsewhere.
                    this.cppgg_var_lst_letras_adicionadas.Value = lstCtrID.Join("<#>").ToLower() + "<#>";
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region TELA COMPAREÇA REALIZAR PEDIDO 3
        /// <summary>
        /// Turns the date-time sent with each order item into a DateTime. It first uses the current
        /// culture. If that fails, it reads "day/month/year hour:minute" by hand with seconds set
        /// to 0. If both attempts fail, it returns DateTime.Now.
        /// </summary>
        private DateTime ConvertToDateTime(string value)
        {
            try
            {
                return Convert.ToDateTime(value);
            }
            catch
            {
                try
                {
                    string[] values = value.Split(' ');
                    string sDate = values[0];
                    string sTime = values[1];
                    string[] dateValues = sDate.Split('/');
                    int day = dateValues[0].ToInt32();
                    int month = dateValues[1].ToInt32();
                    int year = dateValues[2].ToInt32();
                    string[] timeValues = sTime.Split(':');
                    int hour = timeValues[0].ToInt32();
                    int minute = timeValues[1].ToInt32();
                    return new DateTime(year, month, day, hour, minute, 0);
                }
                catch
                {
                }
            }
            return DateTime.Now;
        }
        /// <summary>
        /// Sends the order built on the client. It first checks the session, the duplicate guard
        /// and the table's status. It then parses the posted item records into a Pedido, checks the
        /// auxiliary-product rule and calls EnviarPedido. The result decides whether the user goes
        /// back to the menu or to the order screen with a message. The head count is reset whatever
        /// the outcome.
        /// </summary>
        private void cpmp_emitir_pedido()
        {
            SessionObject so = Globals.GetSessionObject(Session);

            try
            {
                if (IsPostBack)
                {

                    if (dft_is_sessao_ativa())
                    {

                        // When GerarPedido says this order GUID was already sent, nothing is sent
                        // again, but the success message is still shown, so a repeated submit
                        // looks the same as the first.
                        if (GerarPedido())
                        {
                            // realizar validação do status da mesa e se existe uma outra mesa/comanda lançada no pedido
                            string msgStatus = so.FacadeBO.comandaBO.VerificaStatusParaUtilizar(so.codMesa, so.codComanda, out so.pedNrPessoas);

                            if (string.IsNullOrEmpty(msgStatus))
                            {
                                bool enviado = false;
                                bool pedidoPossuiProdutoOriginador = false;
                                string mensagemErro = null;
                                Exception erroEnviarPedido = null;
                                try
                                {

                                    //Populate Pedido object
                                    MobComDataTransfer.Pedido pedidoOut = new MobComDataTransfer.Pedido();
                                    // The device id is fixed at 1. mesaImp takes so.codComanda and
                                    // mesa takes so.codMesa, as resolved by cmc_consultar_mesa.
                                    pedidoOut.idPda = 1;
                                    pedidoOut.idGarcon = so.VendedorSessao.CODVENDEDOR;
                                    pedidoOut.mesa = so.codMesa;
                                    pedidoOut.mesaImp =  so.codComanda;
                                    pedidoOut.nrPessoas = so.vlrNrPessoas;

                                    List<PedidoItem> lstItems = new List<PedidoItem>();
                                    pedidoOut.items = lstItems;

                                    var items = cppgg_var_pedido_lista_item.Value.GetValueOrDefault();
                                    if (!String.IsNullOrEmpty(items))
                                    {

                                        // Splitting with StringSplitOptions.None keeps empty
                                        // entries, so the empty piece after the trailing "<#>" is
                                        // skipped by the check below.
                                        List<string> lstItemsPedidos = items.Split(new string[] { "<#>" }, StringSplitOptions.None).ToList();

                                        for (int i = 0; i < lstItemsPedidos.Count; i++)
                                        {
                                            if (!string.IsNullOrEmpty(lstItemsPedidos[i]))
                                            {
                                                string[] itemDefinitions = lstItemsPedidos[i].Split(new string[] { "<;>" }, StringSplitOptions.None);

                                                PedidoItem pedItem = new PedidoItem();
                                                // Each field is "KEY=value", and the value is
                                                // everything after the first "=". Positions follow
                                                // the product record layout. Position 19, a
                                                // date-time, is read as well, so every posted item
                                                // must carry a 20th field beyond the 19 the server
                                                // serializes.
                                                pedItem.codBarra = itemDefinitions[1].Substring(itemDefinitions[1].IndexOf('=') + 1).GetValueOrDefault();
                                                pedItem.CodProd = itemDefinitions[0].Substring(itemDefinitions[0].IndexOf('=') + 1).GetValueOrDefault().ToInt32OrDefault();
                                                pedItem.descricao = itemDefinitions[5].Substring(itemDefinitions[5].IndexOf('=') + 1).GetValueOrDefault();
                                                pedItem.idMontagem = itemDefinitions[9].Substring(itemDefinitions[9].IndexOf('=') + 1).GetValueOrDefault().ToInt32OrDefault();
                                                pedItem.LugarMesa = itemDefinitions[8].Substring(itemDefinitions[8].IndexOf('=') + 1).GetValueOrDefault().ToInt32OrDefault();
                                                pedItem.qtde = itemDefinitions[10].Substring(itemDefinitions[10].IndexOf('=') + 1).GetValueOrDefault();
                                                pedItem.PrecoVenda = itemDefinitions[14].Substring(itemDefinitions[14].IndexOf('=') + 1).GetValueOrDefault().ToDecimalOrDefault();
                                                pedItem.PrecoWeb = itemDefinitions[15].Substring(itemDefinitions[15].IndexOf('=') + 1).GetValueOrDefault().ToDecimalOrDefault();
                                                pedItem.ProdAux = itemDefinitions[7].Substring(itemDefinitions[7].IndexOf('=') + 1).GetValueOrDefault().ToBoolean();
                                                pedItem.unidade = itemDefinitions[13].Substring(itemDefinitions[13].IndexOf('=') + 1).GetValueOrDefault();
                                                pedItem.Embalagem = itemDefinitions[16].Substring(itemDefinitions[16].IndexOf('=') + 1).GetValueOrDefault().ToBoolean();
                                                pedItem.Separa_Unidades = itemDefinitions[17].Substring(itemDefinitions[17].IndexOf('=') + 1).GetValueOrDefault().ToBoolean();
                                                pedItem.Pesavel = itemDefinitions[18].Substring(itemDefinitions[18].IndexOf('=') + 1).GetValueOrDefault().ToBoolean();
                                                string dt = itemDefinitions[19].Substring(itemDefinitions[19].IndexOf('=') + 1);
                                                pedItem.DataHora = ConvertToDateTime(dt);

                                                // The observation field holds entries separated by
                                                // "<;;>", each shaped "id<=>text". An id such as
                                                // "cpoi_div_obs_2_codobsprod_7" splits into six
                                                // parts and supplies code 7 from index 5. An entry
                                                // whose id has four parts or fewer is the free-text
                                                // observation, whose text after "<=>" becomes
                                                // obsAdd, and a later such entry replaces an earlier
                                                // one.
                                                string[] lstObs = itemDefinitions[11].Substring(itemDefinitions[11].IndexOf('=') + 1).GetValueOrDefault().Split(new string[] { "<;;>" }, StringSplitOptions.None);

                                                List<int> lstvd = new List<int>();
                                                string obsAdd = string.Empty;
                                                for (int j = 0; j < lstObs.Length; j++)
                                                {
                                                    if (!string.IsNullOrEmpty(lstObs[j]))
                                                    {
                                                        string obsText = lstObs[j].Substring(0, lstObs[j].IndexOf("<=>"));
                                                        string[] obs = obsText.Split(new string[] { "_" }, StringSplitOptions.None);

                                                        if (obs.Length > 4)
                                                        {
                                                            string s = obs[5]; // o codigo da observação esta na posição 5
                                                            if (!string.IsNullOrEmpty(s))
                                                                lstvd.Add(s.ToInt32OrDefault());
                                                        }
                                                        else
                                                        {
                                                            obsAdd = lstObs[j].Substring(lstObs[j].IndexOf("<=>") + 3).GetValueOrDefault();
                                                        }
                                                    }
                                                }
                                                // obs and Filtrocomsem are set only when at least
                                                // one observation code was found; otherwise they
                                                // keep whatever PedidoItem starts with.
                                                if (lstvd.Count > 0)
                                                {
                                                    pedItem.obs = lstvd.ToArray();
                                                    pedItem.Filtrocomsem = new string[0];
                                                }
                                                pedItem.obsAdd = obsAdd;

                                                lstItems.Add(pedItem);
                                            }

                                        }


                                        bool contemProdutoMaeAux = false;
                                        bool contemProdutoFilhoAux = false;

                                        // Each flag is checked only until it becomes true.
                                        // contemProdutoMaeAux means some item's product has
                                        // PRODAUX set, and contemProdutoFilhoAux means some item's
                                        // product has PRODGERAAUX set; both are matched by barcode
                                        // in the session catalog.
                                        foreach (PedidoItem item in lstItems) {
                                            if (!contemProdutoMaeAux) {
                                                contemProdutoMaeAux = so.CDPRODUTOS.FindIndex(prod => (prod.CODBARRA == item.codBarra) && prod.PRODAUX.ToBool()) >= 0;

                                             }
                                            if (!contemProdutoFilhoAux) {
                                                contemProdutoFilhoAux = so.CDPRODUTOS.FindIndex(prod => (prod.CODBARRA == item.codBarra) && prod.PRODGERAAUX.ToBool()) >= 0;

                                            }
                                        }
                                        // -1 is passed when the login chose no sale point.
                                        int idPontoVendaAux = (so.PONTOVENDA == null) ? -1 : so.PONTOVENDA.IDENTIFICADORPV.Value;
                                        


                                        // An order that has an item flagged PRODAUX is sent only
                                        // if it also has an item flagged PRODGERAAUX, or if the
                                        // table already holds an item with status '1' whose
                                        // product has PRODGERAAUX 'S'. Otherwise
                                        // pedidoPossuiProdutoOriginador stays false and the
                                        // finally block reports that a generating product is
                                        // required.
                                        if (contemProdutoMaeAux)
                                        {
                                            if (contemProdutoFilhoAux)
                                            {

                                                enviado = so.FacadeBO.comandaBO.EnviarPedido(pedidoOut, Server.MapPath(""), idPontoVendaAux, so.VendedorSessao.NOME, so.CDOBSERVACAOPROD, out mensagemErro, so.vlrNrPessoas);
                                                pedidoPossuiProdutoOriginador = true;
                                                
                                            }
                                            else if (so.DbConnection.SQL("SELECT P.PRODGERAAUX FROM CDPRODUTOS P INNER JOIN CMTCOMANDAVDA C ON P.CODBARRA = C.CODBARRA WHERE C.CODCOMANDA = '" + so.codMesa.ToString() + "' AND P.PRODGERAAUX = 'S' AND C.STATUS = '1'").ToBool())
                                            {
                                                // a mesa já possui produto gerador de auxiliar lançado
                                                enviado = so.FacadeBO.comandaBO.EnviarPedido(pedidoOut, Server.MapPath(""), idPontoVendaAux, so.VendedorSessao.NOME, so.CDOBSERVACAOPROD, out mensagemErro, so.vlrNrPessoas);
                                                pedidoPossuiProdutoOriginador = true;
                                            }

                                        }
                                        else
                                        {
                                            enviado = so.FacadeBO.comandaBO.EnviarPedido(pedidoOut, Server.MapPath("")
                                            , idPontoVendaAux, so.VendedorSessao.NOME, so.CDOBSERVACAOPROD, out mensagemErro, so.vlrNrPessoas);
                                            pedidoPossuiProdutoOriginador = true;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The exception is logged, and any failure while logging is
                                    // ignored, so the finally block can still report the error
                                    // message to the user.
                                    erroEnviarPedido = ex;
                                    try
                                    {
                                        so.FacadeBO.comandaBO.log.Save(erroEnviarPedido);
                                    }
                                    catch { }
                                }
                                finally
                                {
                                    // pedidoPossuiProdutoOriginador also stays false when no items
                                    // were posted or an exception happened. The message is chosen
                                    // in that order: the exception text, then "no items", then the
                                    // auxiliary-product rule.
                                    if (pedidoPossuiProdutoOriginador == false)
                                    {
                                        dft_thread_message.Value = erroEnviarPedido != null ? erroEnviarPedido.Message : string.IsNullOrEmpty(cppgg_var_pedido_lista_item.Value) ? "O pedido não possui itens." : "PEDIDO NÃO ENVIADO, é necessário produto gerador de auxiliar!";
                                        client_session_page.Value = Page_Realizar_Pedido;
                                        this.cpmp_carregar_produtos_consulta();
                                        this.cpoi_carregar_observacao_produto();

                                    }
                                    else
                                    {
                                        if (enviado)
                                        {
                                            dft_thread_message.Value = "Pedido realizado com sucesso!";
                                            DirecionarMenuPrincipal();

                                            // Only an order that was sent successfully records its
                                            // GUID, under the same lock GerarPedido uses. A failed
                                            // order can therefore be resubmitted with the same
                                            // GUID.
                                            lock (PedidosEnviados) PedidosEnviados.Add(GuidPedido.Value);
                                        }
                                        else
                                        {
                                            dft_thread_message.Value = string.IsNullOrEmpty(mensagemErro) ? "Não foi possível enviar o pedido. Tente novamente mais tarde." : mensagemErro;
                                            client_session_page.Value = Page_Realizar_Pedido;
                                            this.cpmp_carregar_produtos_consulta();
                                            this.cpoi_carregar_observacao_produto();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                dft_thread_message.Value = msgStatus;
                                client_session_page.Value = Page_Realizar_Pedido;
                                this.cpmp_carregar_produtos_consulta();
                                this.cpoi_carregar_observacao_produto();
                            }
                        }
                        else
                        {
                            dft_thread_message.Value = "Pedido realizado com sucesso!";
                            DirecionarMenuPrincipal();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                aer_lbl_message.InnerText = ex.Message;
                client_session_page.Value = Page_Generic_Error;

                try
                {
                    so.FacadeBO.comandaBO.log.Save(ex);
                }
                catch { }

            }
            finally
            {
                // reinicia o número de pessoas da mesa..
                client_session_nr_pessoas.Value = "0";
                so.vlrNrPessoas = 0;
                so.pedNrPessoas = false;
            }

            client_session_next_page.Value = "true";
        }

        /// <summary>
        /// Returns true when this page's GuidPedido is not in the shared list of sent orders. An
        /// empty list always allows sending. When the list has 50 entries and the GUID is new, the
        /// list is cleared first, so older GUIDs are forgotten. Any exception returns false.
        /// </summary>
        private bool GerarPedido()
        {
            bool enable = false;

            try
            {
                lock (PedidosEnviados)
                {
                    if (PedidosEnviados.Count > 0)
                    {
                        enable = PedidosEnviados.FindIndex(guid => guid.Equals(GuidPedido.Value)) == -1;

                        if (enable && PedidosEnviados.Count == 50)
                        {
                            PedidosEnviados.Clear();
                        }
                    }
                    else
                    {
                        enable = true;
                    }
                }
            }
            catch
            {
            }

            return enable;
        }

        /// <summary>
        /// Resets every client-side variable of the order screens to its starting value and empties
        /// the product container. cmc_consultar_mesa calls it before a new order starts.
        /// </summary>
        private void cmpm_limpar_variavel_client()
        {
            cppgg_var_List_itensProds.Value = "";
            cppgg_var_List_ListaGrupos.Value = "";
            cppgg_var_List_ListaSubGrupos.Value = "";
            cppgg_var_scrolltoletter.Value = "";
            cppgg_var_int_grupo.Value = "0";
            cppgg_var_int_genero.Value = "0";
            cppgg_var_int_subgrupo.Value = "0";
            cppgg_var_bool_montando.Value = "false";
            cppgg_var_int_idxMontagem.Value = "0";
            cppgg_var_int_numeroiteracaomontagem.Value = "0";
            cppgg_var_status_form.Value = "1";
            cppgg_var_int_nrMontagens.Value = "0";
            cpoi_var_str_observacao.Value = "";
            cppgg_var_lst_letras_adicionadas.Value = "";
            cppgg_var_pedido_lista_item.Value = "";
            cpoi_var_lst_observacao_ids.Value = "";
            cppgg_var_bool_pesquisa_pedido.Value = "false";
            cpppgg_var_lst_letra_ids.Value = "false";
            cppd_var_bool_prodpermfrac.Value = "false";
            cppgg_var_str_qtdemontagemitem.Value = "";
            cppgg_var_int_codgen.Value = "0";
            cppgg_var_int_codgrp.Value = "0";

            this.cppgg_div_produtos.InnerHtml = "";
        }

        #endregion

        #region TELA CONSULTAR MESA
        /// <summary>
        /// Handles the confirm button of the shared keypad. What the typed value means, and where
        /// the user goes next, both depend on client_session_teclado_next_page. The ordering
        /// handler passes codMesaComanda false to reload the same table without reading a new code.
        /// </summary>
        private void cmc_consultar_mesa(bool codMesaComanda = true)
        {
            try
            {
                //Verificar se foi solicitado um postback na página
                if (Page.IsPostBack)
                {
                    if (dft_is_sessao_ativa())
                    {
                        //Atualiza para próxima página
                        client_session_page.Value = Page_ConsultarMesa_Digitar_Mesa;

                            SessionObject so = Globals.GetSessionObject(Session);
                            if (so.GerouExcecaoConexao) {
                                client_session_page.Value = Page_Generic_Error;
                                return;
                            }

                            bool pedeNrPessoa = so.FacadeBO.comandaBO.PedeNumPessoas();
                            
                            // A pending head-count request survives only while the client still
                            // reports it is asking for the head count.
                            so.pedNrPessoas = so.pedNrPessoas && client_session_asking_nrpessoa.Value == "true";

                            string nextPage = client_session_teclado_next_page.Value;

                            bool isPaginaEmitirConta = nextPage == Page_EmitirConta;


                            // Only a normal lookup step reads a table or comanda code. It resets
                            // the head count and resolves the typed code into so.codMesa and
                            // so.codComanda. The bill's head-count step and the order's head-count
                            // step keep the table already resolved.
                            if (codMesaComanda && !isPaginaEmitirConta && !so.pedNrPessoas)
                            {
                                client_session_asking_nrpessoa.Value = pedeNrPessoa.ToString().ToLower();
                                client_session_nr_pessoas.Value = "0";
                                so.vlrNrPessoas = 0;
                                so.FacadeBO.comandaBO.GetCodMesaComanda(cmc_txt_codigo_mesa.Value, out so.codMesa, out so.codComanda);
                            }

                            if (isPaginaEmitirConta)
                            {
                                decimal vlr = 0;
                                try
                                {
                                    // In the bill flow the typed value is the head count. A dot is
                                    // changed to a comma before parsing, anything that fails to
                                    // parse becomes 0, and the value is cut to an integer, so "3"
                                    // gives 3.
                                    vlr = cmc_txt_codigo_mesa.Value.Replace(".", ",").ToDecimal(enmCalcType.Dec);
                                }
                                catch
                                {
                                    vlr = 0;
                                }
                                client_session_nr_pessoas.Value = vlr.ToInt().ToString();
                            }



                            else if(so.pedNrPessoas)
                            {
                                try
                                {
                                    so.vlrNrPessoas = cmc_txt_codigo_mesa.Value.Replace(".", ",").ToInt();
                                }
                                catch
                                {
                                    so.vlrNrPessoas = 0;
                                }

                                client_session_nr_pessoas.Value = so.vlrNrPessoas.ToString();
                                so.pedNrPessoas = false;
                            }

                            cmc_txt_codigo_mesa.Value = string.Empty;

                            
                            // Printing a bill needs a head count above zero; otherwise the user
                            // stays on the keypad with a head-count prompt and nothing is printed.
                            if (isPaginaEmitirConta)
                            {
                                if (string.IsNullOrEmpty(client_session_nr_pessoas.Value) || client_session_nr_pessoas.Value.ToInt32() <= 0)
                                {
                                    switch (nextPage)
                                    {
                                        case Page_ConsultarMesa_Digitar_Mesa:
                                            client_session_teclado_next_page.Value = Page_EmitirConta;

                                            lblTitulo.InnerText = "EMITIR CONTA";
                                            lblInformacao.InnerText = pedeNrPessoas;
                                            dft_thread_message.Value = "Número de pessoas não informado";
                                            break;
                                        case Page_EmitirConta:
                                            lblTitulo.InnerText = "EMITIR CONTA";
                                            lblInformacao.InnerText = pedeNrPessoas;
                                            dft_thread_message.Value = "Número de pessoas não informado";
                                            break;
                                    }
                                    return;
                                }
                            }

                            // A positive so.codMesa means the lookup resolved a table or comanda.
                            // What happens next depends on the keypad's target screen.
                            if (so.codMesa > 0)
                            {
                                switch (nextPage)
                                {
                                    // First step of the bill flow. The table must be usable and
                                    // must have no linked comandas. If both hold, the keypad
                                    // switches to asking for the head count and shows the stored
                                    // head count when there is one.
                                    case Page_ConsultarMesa_Digitar_Mesa:
                                        string msgStatus = so.FacadeBO.comandaBO.VerificaStatusParaUtilizar(so.codMesa, so.codComanda, out so.pedNrPessoas);

                                        if (string.IsNullOrEmpty(msgStatus))
                                        {
                                            msgStatus = so.FacadeBO.comandaBO.MesaComComandasVinculadas(so.codMesa) ?
                                                "Não é possível emitir conta de mesa com comandas vinculadas." : "";
                                        }

                                            if (string.IsNullOrEmpty(msgStatus))
                                            {
                                                client_session_teclado_next_page.Value = Page_EmitirConta;

                                                lblTitulo.InnerText = "EMITIR CONTA";
                                                lblInformacao.InnerText = pedeNrPessoas;

                                                isPaginaEmitirConta = true; //Apenas para setar o valor na variavel nrPessoas

                                                int nrPessoas = so.FacadeBO.comandaBO.getNrPessoasComanda(so.codMesa); // preenche o número de pessoas da mesa, quando existir.
                                                if (nrPessoas != 0)
                                                {
                                                    cmc_txt_codigo_mesa.Value = nrPessoas.ToString();
                                                }
                                            }
                                            else
                                            {
                                                lblTitulo.InnerText = "EMITIR CONTA";
                                                lblInformacao.InnerText = pedeNrComanda;
                                                dft_thread_message.Value = msgStatus;
                                                isPaginaEmitirConta = false;
                                            }
                                        break;
                                    // Shows the table's password and, if the table is usable,
                                    // opens the query screen with its items; otherwise it stays on
                                    // the keypad with the status message.
                                    case Page_ConsultarMesa:
                                        
                                            isPaginaEmitirConta = false;
                                            string msgStatus2 = so.FacadeBO.comandaBO.VerificaStatusParaUtilizar(so.codMesa, so.codComanda, out so.pedNrPessoas);
                                            lblSenha.Text = "Senha: " + so.FacadeBO.comandaBO.GetSenha(so.codMesa, so.codComanda);
                                            if (string.IsNullOrEmpty(msgStatus2))
                                            {
                                                
                                                    client_session_page.Value = Page_ConsultarMesa;

                                                    cim_carregar_itens_mesa(so.codMesa);
                                                
                                            }
                                            else
                                            {
                                                lblTitulo.InnerText = "CONSULTAR MESA";
                                                lblInformacao.InnerText = pedeNrComanda;
                                                dft_thread_message.Value = msgStatus2;
                                            }

                                        break;
                                    // Start of an order. Tables with linked comandas are refused.
                                    // For other tables the status check may require a head count,
                                    // and the current total and limit are copied to hidden fields.
                                    case Page_RealizarPedido:


                                        isPaginaEmitirConta = false;
                                        string msgRealizarPedido = "";
                                        //buscar mesa pela comanda (retorna o cod. da comanda se ela não estiver associada a mesa)
                                        if (so.FacadeBO.comandaBO.MesaComComandasVinculadas(so.codMesa))
                                        {
                                            so.pedNrPessoas = false;
                                            msgRealizarPedido = "Não é possível realizar pedidos em mesa com comandas vinculadas.";
                                        }
                                        else
                                        {
                                            msgRealizarPedido = so.FacadeBO.comandaBO.VerificaStatusParaUtilizar(so.codMesa, so.codComanda, out so.pedNrPessoas);
                                            String valorDaComanda = so.FacadeBO.comandaBO.getValorTotalComanda(so.codMesa).ToString();
                                            VlrComandaTotal.Value = valorDaComanda;
                                            String vlrLimiteComanda = so.FacadeBO.comandaBO.getLimiteComanda(so.codMesa).ToString();
                                            VlrLimiteComanda.Value = vlrLimiteComanda;
                                        }


                                        // se exigir nr pessoas e o número ainda não foi informado, direcionar para a página de informar número de pessoas
                                        if (so.pedNrPessoas == true && so.vlrNrPessoas == 0)
                                        {
                                            client_session_teclado_next_page.Value = Page_RealizarPedido;

                                            lblTitulo.InnerText = "NÚMERO DE PESSOAS";
                                            lblInformacao.InnerText = pedeNrPessoas;
                                        }
                                        else if (string.IsNullOrEmpty(msgRealizarPedido))
                                        {
                                            this.cmpm_limpar_variavel_client();

                                            if (so.PONTOVENDA != null)
                                             {
                                                 this.cppgg_lbl_origem.InnerText = "Origem: " + so.PONTOVENDA.DESCRICAO;
                                                 this.cpil_lbl_origem.InnerText = "Origem: " + so.PONTOVENDA.DESCRICAO;
                                                 this.pggsp_lbl_origem.InnerText = "Origem: " + so.PONTOVENDA.DESCRICAO;
                                             }
                                             else
                                             {
                                                 cppgg_div_origem.Visible = false;
                                                 cpil_div_origem.Visible = false;
                                                 pggsp_div_origem.Visible = false;
                                             }

                                             // When a comanda is present, the number in so.codMesa
                                             // is shown after "Comanda:" and so.codComanda after
                                             // "Mesa:". For example, 15 and 4 give "Comanda: 15
                                             // Mesa: 4".
                                             this.cppgg_lbl_codmesa.InnerText = (so.codComanda > 0 ? "Comanda: " + so.codMesa.ToString() + "  Mesa: " + so.codComanda.ToString() : "Mesa: " + so.codMesa.ToString());
                                             this.cpil_lbl_codmesa.InnerText = (so.codComanda > 0 ? "Comanda: " + so.codMesa.ToString() + "  Mesa: " + so.codComanda.ToString() : "Mesa: " + so.codMesa.ToString());
                                             this.pggsp_lbl_codmesa.InnerText = (so.codComanda > 0 ? "Comanda: " + so.codMesa.ToString() + "  Mesa: " + so.codComanda.ToString() : "Mesa: " + so.codMesa.ToString());



                                             client_session_page.Value = Page_RealizarPedido;

                                             this.cppgg_var_bool_monta_lista_produto.Value = "true";
                                             this.cpoi_carregar_observacao_produto();

                                             //Gerar o identificador do pedido deste usuario
                                             GuidPedido.Value = Guid.NewGuid().ToString();


                                             so.pedNrPessoas = false;

                                             // If no head count was typed, the count stored for
                                             // the comanda is used.
                                             so.vlrNrPessoas = so.vlrNrPessoas > 0 ? so.vlrNrPessoas : so.FacadeBO.comandaBO.getNrPessoasComanda(so.codMesa);
                                         }
                                         else
                                         {
                                             dft_thread_message.Value = msgRealizarPedido;

                                             lblTitulo.InnerText = "REALIZAR PEDIDO";
                                             lblInformacao.InnerText = pedeNrComanda;
                                         }
                                        break;
                                    // Second step of the bill flow. Printers are reloaded, and the
                                    // print screen opens only when at least one printer exists and
                                    // the table passes the status check. The check's out value
                                    // goes into isPaginaEmitirConta and is not used after that.
                                    case Page_EmitirConta:
                                        isPaginaEmitirConta = false;

                                        cel_carregar_combo_imp_remotas();

                                        if (so.CDIMP_REMOTA.Count > 0)
                                        {
                                            string retorno = so.FacadeBO.comandaBO.VerificaStatusParaUtilizar(so.codMesa, so.codComanda, out isPaginaEmitirConta);

                                            if (string.IsNullOrEmpty(retorno))
                                            {
                                                client_session_page.Value = Page_EmitirConta;
                                            }
                                            else
                                            {
                                                dft_thread_message.Value = retorno;
                                            }
                                        }
                                        else
                                        {
                                            dft_thread_message.Value = "Não foi encontrado impressora(s) para realizar a emissão da conta";
                                        }
                                        break;
                                    // Passwords can be managed only for a code that is not tied to
                                    // another table and whose status is valid. Otherwise the
                                    // keypad stays open with a message naming the linked table, or
                                    // reporting an invalid table.
                                    case Page_Teclado_GerarSenha:
                                        int codigoDaMesa = so.FacadeBO.comandaBO.GetCodigoMesaByComanda(so.codMesa);
                                        StatusMesa status = so.FacadeBO.comandaBO.GetStatusComanda(so.codMesa);

                                        if (codigoDaMesa > 0  || status == StatusMesa.StatusInvalido)
                                        {
                                            dft_thread_message.Value = (codigoDaMesa > 0) ? string.Format("A comanda informada está vinculada a uma mesa. \nA alteração de senha pode ser feita cosultando a mesa {0}.", codigoDaMesa) : "Mesa inválida";

                                            lblTitulo.InnerText = "GERAR SENHA";
                                            lblInformacao.InnerText =  "Informe a mesa:";

                                            return;
                                        }
                                        else
                                        {
                                            cms_carregar_mesas_comandas(so.codMesa);

                                            client_session_page.Value = Page_GerarSenha;
                                        }

                                        break;
                                    case Page_VinculaComanda:
                                    case Page_RemoveComanda:
                                        // Linking and unlinking use the comanda code when one was
                                        // resolved, and the table code otherwise.
                                        // cms_adicionar_mesa_comanda treats that value as the
                                        // comanda and takes the table from btnMesaComanda.
                                        int codmesa = so.codComanda == 0 ? so.codMesa : so.codComanda;
                                        cms_adicionar_mesa_comanda(codmesa, so);
                                        client_session_page.Value = Page_GerarSenha;

                                        break;
                                    default:
                                        DirecionarMenuPrincipal();
                                        break;
                                }
                            }
                            else
                            {
                                // Reached when the code did not resolve to a table; the keypad
                                // caption is set back for the screen the user came from.
                                switch (nextPage)
                                {
                                    case Page_ConsultarMesa:
                                        lblTitulo.InnerText = "CONSULTAR MESA";
                                        lblInformacao.InnerText =  pedeNrComanda;
                                    break;
                                    case Page_RealizarPedido:
                                        lblTitulo.InnerText = "REALIZAR PEDIDO";
                                        lblInformacao.InnerText =  pedeNrComanda;
                                    break;
                                    case Page_ConsultarMesa_Digitar_Mesa:
                                        lblTitulo.InnerText = "EMITIR CONTA";
                                        lblInformacao.InnerText =  pedeNrComanda;
                                    break;
                                }

                                dft_thread_message.Value = "Comanda não informada";
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                aer_lbl_message.InnerText = ex.Message;
                client_session_page.Value = Page_Generic_Error;
            }
            finally
            {
                client_session_next_page.Value = "true";
            }
        }

        #endregion

        #region TELA ENCERRAR SESSAO
        /// <summary>
        /// Ends the waiter's session. It clears the session objects, saves the session so the
        /// reload below starts from the cleared state, reloads the data package and login
        /// drop-downs, and shows the login panel.
        /// </summary>
        private void dft_encerrar_sessao()
        {
            try
            {
                if (IsPostBack)
                {
                    SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;

                    if (so.GerouExcecaoConexao)
                    {
                        client_session_page.Value = Page_Generic_Error;
                        return;
                    }

                    so.LimparObjetosSessao();
                    Globals.SetSessionObject(Session, so);

                    dft_thread_message.Value = "Sessão encerrada";

                    client_session_page.Value = Page_Login;

                    dft_carregar_pacote_dados();
                    lu_carregar_combo_vendedores();
                    lu_carregar_combo_origens();

                    Globals.SetSessionObject(Session, so);
                }
            }
            catch (Exception ex)
            {
                aer_lbl_message.InnerText = ex.Message;
                client_session_page.Value = Page_Generic_Error;
            }
            finally
            {
                client_session_next_page.Value = "true";
            }
        }
        #endregion

        #region BUSCAR DADOS

        /// <summary>
        /// Runs on every request before the clicked button's handler, which can then change the
        /// panel chosen here. It tests the database, checks the schema version, loads the data
        /// package when needed and chooses between the menu and the login panel.
        /// </summary>
        private void dft_page_load()
        {
            bool isAppActive = false;

            try
            {
                cppd_txt_qtde_produto.Attributes["type"] = "tel";
                cpila_txt_qtde_produto.Attributes["type"] = "tel";
                
                SessionObject so = Globals.GetSessionObject(Session);

                // After an earlier connection failure the user is sent back to the menu. The
                // failure flags are cleared before the connection is tested again.
                if (so.GerouExcecaoConexao)
                {
                    DirecionarMenuPrincipal();
                }


                so.GerouExcecaoConexao = false;
                so.ExcecaoConexao = null;

                TestarConexaoBancoDados();

                // The LastUpdateSQL file in the application folder holds the minimum schema
                // number. For example, a file holding 120 against a database LASTUPDATE_DB of 118
                // makes the app inactive.
                var currentDBVersion = System.IO.File.ReadAllText(Path.Combine(Server.MapPath(""), "LastUpdateSQL")).ToInt();

                //verificar se a última atualização do SQL está ok!
                isAppActive = so.DbConnection.SQL("SELECT LASTUPDATE_DB FROM PARAM_GERAL").ToInt() >= currentDBVersion;
                if (isAppActive)
                {
                    #region MOBCOM CLIENTSIDE CONFIGURAÇÃO
                    this.client_session_exibe_preco_venda.Value = Properties.Settings.Default.ExibePrecoVenda.ToString().ToLower();
                    this.client_session_vende_preco_web.Value = Properties.Settings.Default.VendeProdutoPrecoWeb.ToString().ToLower();

                    cmp_div_realizar_pedido.Visible = Properties.Settings.Default.MenuItemRealizarPedidoHabilitado;
                    cmp_div_consultar_mesa.Visible = Properties.Settings.Default.MenuItemConsultarMesaHabilitado;
                    cmp_div_mapa_mesa.Visible = Properties.Settings.Default.MenuItemMapaMesaHabilitado;
                    cmp_div_emitir_lista.Visible = Properties.Settings.Default.MenuItemEmitirListaHabilitado;
                    #endregion

                    // Carrega todos os parametros se nescessario
                    if (!so.IsPacoteDadosCarregado || !IsPostBack)
                    {
                        this.dft_carregar_pacote_dados();
                        this.lu_carregar_combo_vendedores();
                        this.lu_carregar_combo_origens();
                    }

                    about_carregar_Info_app();

                    if (!IsPostBack)
                    {
                        if (this.dft_is_sessao_ativa())
                        {
                            DirecionarMenuPrincipal(); 
                        }
                        else
                        {
                            this.lu_carregar_combo_vendedores();
                            this.lu_carregar_combo_origens();

                            client_session_page.Value = Page_Login;
                        }
                    }
                    else
                    {
                        // On postbacks, isLogin true stops the timeout message from being written
                        // here; the handler that runs afterwards reports the timeout if its own
                        // check fails.
                        if (this.dft_is_sessao_ativa(true))
                        {
                            DirecionarMenuPrincipal();
                        }
                        else
                        {
                            client_session_page.Value = Page_Login;
                        }
                    }
                }
                else
                {
                    dft_thread_message.Value = "Para rodar esta aplicação necessita-se da versão mínima "+currentDBVersion+" do banco de dados.";
                }
            }
            catch (Exception ex)
            {
                aer_lbl_message.InnerText = ex.Message;
                client_session_page.Value = Page_Generic_Error;
            }

            // When the app is not active, including when an exception happened before the version
            // check, a script that closes the browser window is registered instead of requesting a
            // page change.
            if (isAppActive)
            {
                client_session_next_page.Value = "true";
            }
            else
            {
                this.RegisterStartupScript("Fechar", "<script>window.close()</script>");
            }
        }

        /// <summary>
        /// Logs a waiter in. When the origin drop-down is visible, an origin must be selected and
        /// is stored as so.PONTOVENDA; otherwise no sale point is kept. Then the chosen vendor and
        /// typed password are checked by IsCredencialValida, and the login object it fills becomes
        /// the session vendor.
        /// </summary>
        private void lu_logar()
        {
            try
            {
                if (this.Page.IsPostBack)
                {
                    SessionObject so = Globals.GetSessionObject(Session);

                    if (so.GerouExcecaoConexao)
                    {
                        return;
                    }

                    bool valida = true;

                    if (lu_cmb_origens.Visible)
                    {
                        if ((lu_cmb_origens.SelectedIndex == -1) || (lu_cmb_origens.SelectedValue == "-1"))
                        {
                            dft_thread_message.Value = "Favor selecionar a origem.";
                            client_session_page.Value = Page_Login;
                            valida = false;
                        }
                        else
                        {
                            so.PONTOVENDA = new PARAM_PONTOVENDA();
                            // Only the identifier and the visible text of the chosen origin are
                            // kept; the other sale-point fields of the new object are not set.
                            so.PONTOVENDA.IDENTIFICADORPV = lu_cmb_origens.SelectedValue.ToInt32();
                            so.PONTOVENDA.DESCRICAO = lu_cmb_origens.SelectedItem.ToString();
                        }
                    }
                    else
                    {
                        so.PONTOVENDA = null;
                    }

                    if (valida)
                    {
                        string senha = lu_txt_vendedor_senha.Value;
                        int codVendedor = lu_cmb_vendedores.SelectedValue.ToInt();

                        //Verifica se o index não é igual a -1
                        if (codVendedor >= 0)
                        {
                            CDVENDEDORES login = new CDVENDEDORES();
                            login.CODVENDEDOR = codVendedor;
                            login.SENHA = senha;

                            //Verifica se o vendedor e senha batem com o de alguem na lista
                            if (so.FacadeBO.vendedorBO.IsCredencialValida(ref login))
                            {
                                so.VendedorSessao = new CDVENDEDORES();
                                so.VendedorSessao = login;

                                Globals.SetSessionObject(Session, so);

                                DirecionarMenuPrincipal();
                                cmp_lbl_garcom_nome.InnerText = so.VendedorSessao.NOME.GetValueOrDefault();
                            }
                            else
                            {
                                dft_thread_message.Value = "Nome de usuário ou senha incorreto";
                                client_session_page.Value = Page_Login;
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                aer_lbl_message.InnerText = ex.Message;
                client_session_page.Value = Page_Generic_Error;
            }

            client_session_next_page.Value = "true";
        }

        #endregion

        #region TELA EMITIR CONTA
        /// <summary>
        /// Prints the bill for so.codMesa on the chosen remote printer, with the print type and
        /// head count posted by the client. On success it sets the comanda status to 3, which the
        /// table map shows as billing.
        /// </summary>
        private void cel_emitir_lista()
        {
            try
            {
                if (IsPostBack)
                {
                    if (dft_is_sessao_ativa())
                    {
                        SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;

                        if (so.GerouExcecaoConexao)
                        {
                            client_session_page.Value = Page_Generic_Error;
                            return;
                        }

                        bool emitiuConta = false;

                        try
                        {

                            if (cel_ddp_impressora_remota.SelectedIndex != -1)
                            {
                                // The selected printer code is matched against the printer list
                                // loaded at the Page_EmitirConta step; when nothing matches,
                                // emitiuConta stays false and the failure message is shown.
                                CDIMP_REMOTA impVO = so.CDIMP_REMOTA.FirstOrDefault(delegate (CDIMP_REMOTA imp)
                                {
                                    return imp.CODIMP_REMOTA == cel_ddp_impressora_remota.SelectedValue.ToInt32OrDefault();
                                });

                                if (impVO != null)
                                {
                                    //Instanciação do objeto Impressora 
                                    _Impressora imp = new _Impressora(impVO.DESCRICAO, impVO.PORTA, impVO.CODIMP_REMOTA, impVO.INTERPRETADOR);

                                    int vlrNrPessoas = client_session_nr_pessoas.Value.ToInt();
                                    string tpImp = ConvertValue.ToString(client_session_tipo_impressao.Value);
                                    Kcms.Solus.Comanda.enmTipoImpressao enmTipoImp = Kcms.Solus.Comanda.enmTipoImpressao.enmTipoImpConsolidada;

                                    try
                                    {
                                        // The print type is parsed from the hidden field, ignoring
                                        // case, so "Individual", "Consolidada" or "Detalhada"
                                        // match enum names of the same text. Anything that fails
                                        // to parse keeps the consolidated default.
                                        Kcms.Solus.Comanda.enmTipoImpressao? enmTipoImpAux = Enum.Parse(typeof(Kcms.Solus.Comanda.enmTipoImpressao), tpImp, true) as Kcms.Solus.Comanda.enmTipoImpressao?;

                                        if (enmTipoImpAux.HasValue)
                                        {
                                            enmTipoImp = enmTipoImpAux.Value;
                                        }
                                    }
                                    catch { }

                                    string nomeGarcom = so.VendedorSessao.NOME;

                                        emitiuConta = so.FacadeBO.comandaBO.EmitirFechamento(
                                                                                    1
                                                                                    , so.codMesa
                                                                                    , imp
                                                                                    , vlrNrPessoas == 0 ? 1 : vlrNrPessoas // em caso erro será usado o número de pessoas como 1.
                                                                                    , nomeGarcom
                                                                                    , enmTipoImp);

                                        if (emitiuConta == true)
                                        {
                                            // muda o status da mesa
                                            so.FacadeBO.comandaBO.setarStatusComanda(so.codMesa, 3);
                                        }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            aer_lbl_message.InnerText = ex.Message;
                            client_session_page.Value = Page_Generic_Error;
                        }
                        finally
                        {
                            // This finally block runs after the inner catch, so when printing
                            // throws, the panel goes back to Page_EmitirConta with the failure
                            // message, while aer_lbl_message still holds the exception text.
                            if (emitiuConta == true)
                            {
                                dft_thread_message.Value = "Emissão da conta realizada com sucesso!";
                                DirecionarMenuPrincipal();
                            }
                            else
                            {
                                dft_thread_message.Value = "Não foi possível emitir a conta. Tente novamente mais tarde.";

                                client_session_page.Value = Page_EmitirConta;
                            }
                            client_session_next_page.Value = "true";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                aer_lbl_message.InnerText = ex.Message;
                client_session_page.Value = Page_Generic_Error;
            }
            finally
            {
                client_session_next_page.Value = "true";
            }
        }
        #endregion

        #region TELA MAPA MESA

        /// <summary>
        /// Rebuilds all five table-map panels (all, available, in use, billing, idle) and shows the
        /// map screen. Each builder swallows its own errors, so one failing panel does not stop the
        /// others.
        /// </summary>
        private void cmp_consultar_mapa_mesa()
        {
            try
            {
                if (IsPostBack)
                {
                    if (dft_is_sessao_ativa())
                    {
                        SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;

                        if (so.GerouExcecaoConexao)
                        {
                            client_session_page.Value = Page_Generic_Error;

                            return;
                        }

                            cms_carregar_todas_mesas();
                            cms_carregar_mesas_disponiveis();
                            cms_carregar_mesas_ocupadas();
                            cms_carregar_mesas_cobranca();
                            cms_carregar_mesas_ociosas();


                            client_session_page.Value = Page_Menu_Mapa_Mesa;
                    }
                }
            }
            catch (Exception ex)
            {
                aer_lbl_message.InnerText = ex.Message;
                client_session_page.Value = Page_Generic_Error;
            }
            finally
            {
                client_session_next_page.Value = "true";
            }
        }

        #endregion

        #region TELAS COM ORDENACAO DE ITENS (CONSULTAR MESA)


        /// <summary>
        /// The letter keyboard's keys, in lower case, with "#" for descriptions that do not start
        /// with a to z.
        /// </summary>
        private List<String> dft_get_array_letras_default_teclado()
        {
            return new List<string>() { "#", "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z" };
        }

        #endregion

        #region PÁGINA CONSULTAR MESA
        /// <summary>
        /// Clicking the current sort field again switches between "A" and "D", with an empty value
        /// treated as "A", so the first repeat gives "D". Clicking the other field starts it at
        /// "A". The table is then reloaded without reading a new code, which relies on the keypad
        /// target still being Page_ConsultarMesa.
        /// </summary>
        private void ordenarconsultaMesa(string ordem)
        {
            if(ordem == client_session_campo_ordenacao.Value){
                client_session_tipo_ordenacao.Value = (client_session_tipo_ordenacao.Value == "A" || String.IsNullOrEmpty(client_session_tipo_ordenacao.Value))?"D":"A";
            }
            else {
                client_session_tipo_ordenacao.Value = "A";
            }

            client_session_campo_ordenacao.Value = ordem;
            
            cmc_consultar_mesa(false);
        }

        #endregion

        #region TELAS COM ORDENAÇÃO TECLADO

        /// <summary>
        /// Prepares the keypad for a table query. It clears the typed value, sets the target to
        /// Page_ConsultarMesa and hides the print-type selector.
        /// </summary>
        private void cmc_teclado_consultar_mesa()
        {
            try
            {
                if (IsPostBack)
                {
                    if (dft_is_sessao_ativa())
                    {
                        SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;

                            if (so.GerouExcecaoConexao)
                            {
                                client_session_page.Value = Page_Generic_Error;

                                return;
                            }
                            cmc_txt_codigo_mesa.Value = "";

                            client_session_teclado_next_page.Value = Page_ConsultarMesa;

                                lblTitulo.InnerText = "CONSULTAR MESA";
                                lblInformacao.InnerText = "Informe a comanda:";

                            div_tipo_impressao.Visible=false;
                            client_session_page.Value = Page_ConsultarMesa_Digitar_Mesa;
                    }
                }
            }
            catch (Exception ex)
            {
                aer_lbl_message.InnerText = ex.Message;
                client_session_page.Value = Page_Generic_Error;
            }
            finally
            {
                client_session_next_page.Value = "true";
            }
        }

        /// <summary>
        /// Prepares the keypad for placing an order. The target is Page_RealizarPedido and the
        /// print-type selector is hidden.
        /// </summary>
        private void cmc_teclado_realiza_pedido()
        {
            try
            {
                if (IsPostBack)
                {
                    if (dft_is_sessao_ativa())
                    {
                        SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;

                            if (so.GerouExcecaoConexao)
                            {
                                client_session_page.Value = Page_Generic_Error;

                                return;
                            }
                            cmc_txt_codigo_mesa.Value = "";

                            client_session_teclado_next_page.Value = Page_RealizarPedido;

                            lblTitulo.InnerText = "REALIZAR PEDIDO";
                            lblInformacao.InnerText =  "Informe a comanda:";

                           

                            div_tipo_impressao.Visible=false;
                            client_session_page.Value = Page_ConsultarMesa_Digitar_Mesa;
                    }
                }
            }
            catch (Exception ex)
            {
                aer_lbl_message.InnerText = ex.Message;
                client_session_page.Value = Page_Generic_Error;
            }
            finally
            {
                client_session_next_page.Value = "true";
            }
        }

        /// <summary>
        /// Prepares the keypad for printing a bill. The target is the keypad itself, which makes
        /// cmc_consultar_mesa run the first bill step. The print-type selector is shown, with
        /// "Individual" chosen by default.
        /// </summary>
        private void cmc_teclado_emitir_conta()
        {
            try
            {
                if (IsPostBack)
                {
                    if (dft_is_sessao_ativa())
                    {
                        SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;

                            if (so.GerouExcecaoConexao)
                            {
                                client_session_page.Value = Page_Generic_Error;

                                return;
                            }
                            cmc_txt_codigo_mesa.Value = "";
                            client_session_teclado_next_page.Value = Page_ConsultarMesa_Digitar_Mesa;

                            lblTitulo.InnerText =  "EMITIR CONTA";
                            lblInformacao.InnerText = "Informe a comanda:";

                            div_tipo_impressao.Visible = true;

                            if (string.IsNullOrEmpty(client_session_tipo_impressao.Value))
                            {
                                client_session_tipo_impressao.Value = "Individual";
                            }

                            string selectedImpressao = client_session_tipo_impressao.Value;
                            // The chosen print type's button gets the highlighted class and the
                            // other two get the plain class.
                            btnIndividual.Attributes.Add("class", (selectedImpressao == "Individual" ? "MobileCubeButtonMediumDest" : "MobileCubeButtonMedium"));
                            btnConsolidada.Attributes.Add("class", (selectedImpressao == "Consolidada" ? "MobileCubeButtonMediumDest" : "MobileCubeButtonMedium"));
                            btnDetalhada.Attributes.Add("class", (selectedImpressao == "Detalhada" ? "MobileCubeButtonMediumDest" : "MobileCubeButtonMedium"));


                            client_session_page.Value = Page_ConsultarMesa_Digitar_Mesa;
                    }
                }
            }
            catch (Exception ex)
            {
                aer_lbl_message.InnerText = ex.Message;
                client_session_page.Value = Page_Generic_Error;
            }
            finally
            {
                client_session_next_page.Value = "true";
            }
        }


        #endregion

        #region PAGE GERAR_SENHA
        /// <summary>
        /// The GUIDs of sent orders are static, so they are shared by every session and request in
        /// the application process. GerarPedido and cpmp_emitir_pedido lock the list before reading
        /// or changing it.
        /// </summary>
        private static readonly List<string> PedidosEnviados = new List<string>();

        /// <summary>
        /// Shows the table's password and each comanda linked to it, with a status image and a
        /// click handler that passes the comanda code to the client. The table number is kept in
        /// btnMesaComanda's text as "Mesa: N", and the password and link handlers parse it back
        /// from there. Exceptions are swallowed.
        /// </summary>
        private void cms_carregar_mesas_comandas(int mesa)
        {
            try
            {
                cms_div_comadas_vinculadas_mesa.Controls.Clear();

                SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;
                
                List<CMTCOMANDAS> listCOMANDAS = so.FacadeBO.comandaBO.GetCodigosComandasVinculadasByCodigoMesa(mesa);

                btnSenhaMesaComanda.Text = "Senha: " + so.FacadeBO.comandaBO.GetSenha(mesa, 0);
                btnMesaComanda.Text = string.Format("Mesa: {0}", mesa);
                Table table = new Table();
                int i = 0;
                TableRow tableRow = new TableRow();
                cms_div_comadas_vinculadas_mesa.Controls.Add(table);
                for (int rows = 0; rows < listCOMANDAS.Count; rows++)
                {
                    i++;
                    if (i == 1)
                    {
                        tableRow = new TableRow();
                        table.Rows.Add(tableRow);
                    }
                    else if (i == 4)
                    {
                        i = 0;
                    }
                    HtmlGenericControl gnrc = new HtmlGenericControl("div");
                    HtmlGenericControl gnrcBR = new HtmlGenericControl("br");
                    HtmlGenericControl lbl = new HtmlGenericControl("label");
                    HtmlImage img = new HtmlImage();

                    switch (listCOMANDAS[rows].STATUS)
                    {
                        case 1: img.Src = "Images/status_mesa_ocupada_60_60.gif"; break;
                        case 3: img.Src = "Images/status_mesa_cobranca_57_59.gif"; break;
                        default: img.Src = "Images/status_mesa_aberta_60_60.gif"; break;
                    }
                    img.Attributes["height"] = "35px";
                    img.Attributes["width"] = "35px";
                    lbl.InnerText = listCOMANDAS[rows].CODCOMANDA.ToString();
                    gnrc.Controls.Add(img);
                    gnrc.Controls.Add(gnrcBR);
                    gnrc.Controls.Add(lbl);
                    gnrc.Attributes["class"] = "ImagemMapaMesa";


                    TableCell tableCell = new TableCell();

                    tableCell.Attributes.Add("onclick", string.Format("cms_div_comadas_vinculadas_mesa_onclick({0})", listCOMANDAS[rows].CODCOMANDA));

                    tableCell.Controls.Add(gnrc);
                    tableRow.Cells.Add(tableCell);
                }
            }
            catch { }
        }


        /// <summary>
        /// Links a comanda to the table shown in btnMesaComanda. If MesaVinculadaSemIntens is true
        /// for the comanda, no link is made; instead the table and comanda codes are written to the
        /// dft_thread_cod_*_transferida fields. A non-empty reply from AdicionarComandaAMesa is
        /// shown as a message.
        /// </summary>
        private void cms_adicionar_mesa_comanda(int codComanda, SessionObject so)
        {
            try
            {

                #region serverside - sem senha
                int codMesa = 0;
                // TryParse leaves 0 when the caption is not "Mesa: " followed by a number, and the
                // else branch then reports a missing table.
                int.TryParse(btnMesaComanda.Text.Replace("Mesa: ", ""), out codMesa);

                if (codMesa > 0)
                {
                    string retorno = "";
                    if (so.FacadeBO.comandaBO.MesaVinculadaSemIntens(codComanda))
                    {
                        dft_thread_cod_mesa_transferida.Value = codMesa.ToString();
                        dft_thread_cod_comanda_transferida.Value = codComanda.ToString();

                    }
                    else
                    {
                        retorno = so.FacadeBO.comandaBO.AdicionarComandaAMesa(codMesa, codComanda, false);

                        if (retorno != "")
                        {
                            dft_thread_message.Value = retorno;
                        }

                    }


                    cms_carregar_mesas_comandas(codMesa);
                    client_session_page.Value = Page_GerarSenha;
                }
                else
                {
                    dft_thread_message.Value = "Mesa inválida ou não informada!";
                }

                #endregion

            }
            catch (Exception ex)
            {
                dft_thread_message.Value = "Houve um erro ao gerar a senha: " + ex.Message;
            }
        }

        #endregion

        #region EVENTOS PAGINA

        /// <summary>
        /// The page event handlers below only pass control to the methods above. dft_page_load has
        /// already run by the time a click handler starts.
        /// </summary>
        protected void btnEncerrarSessao_Click(object sender, EventArgs e)
        {
            dft_encerrar_sessao();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            dft_page_load();
        }

        protected void lu_btn_Logar_Click(object sender, EventArgs e)
        { 
            lu_logar();
        }

        protected void cel_btn_emitir_lista_Click(object sender, EventArgs e)
        {
            cel_emitir_lista();
        }

        protected void cpil_btn_enviarpedido_Click(object sender, EventArgs e)
        {
            cpmp_emitir_pedido();
        }

        /// <summary>
        /// A new table query always starts sorted by time and with the main item list visible.
        /// </summary>
        protected void cmc_btn_consultar_mesa_Click(object sender, EventArgs e)
        {
            client_session_campo_ordenacao.Value = this.btnHora.Text;
            client_session_container_visible.Value = ContainerItens.ID;
            
            cmc_consultar_mesa(true);
        }

        protected void cmp_btn_MapaMesa_Click(object sender, EventArgs e)
        {
            cmp_consultar_mapa_mesa();
        }

        /// <summary>
        /// Only asks the client to change panels; the panel itself was already chosen by
        /// dft_page_load on this request.
        /// </summary>
        protected void aer_btn_retroceder_Click(object sender, EventArgs e)
        {
            client_session_next_page.Value = "true";
        }


        protected void btnProduto_Click(object sender, EventArgs e)
        {
            this.ordenarconsultaMesa(this.btnProduto.Text);
        }

        protected void btnHora_Click(object sender, EventArgs e)
        {
            this.ordenarconsultaMesa(this.btnHora.Text);
        }

        #region TELA COM ORDENACAO TABLET

        protected void cmp_btn_ConsultaMesa_Click(object sender, EventArgs e)
        {
            cmc_teclado_consultar_mesa();
        }

        protected void cmp_btn_RealizaPedido_Click(object sender, EventArgs e)
        {
            cmc_teclado_realiza_pedido();
        }

        protected void cmp_btn_EmitirConta_Click(object sender, EventArgs e)
        {
            cmc_teclado_emitir_conta();
        }

        #endregion

        #region EVENTOS GERAR_SENHA
        /// <summary>
        /// Generates a new password for the table shown in btnMesaComanda and redraws its comandas.
        /// Whatever happens, the password screen is shown at the end.
        /// </summary>
        protected void cmm_btn_GerarSenha_Click(object sender, EventArgs e)
        {
            try
            {
                #region serverside - gerar senha da mesa
                int codMesa = 0;
                int.TryParse(btnMesaComanda.Text.Replace("Mesa: ", ""), out codMesa);

                if (codMesa > 0)
                {
                    SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;

                    if (so.GerouExcecaoConexao)
                    {
                        client_session_page.Value = Page_Generic_Error;
                        dft_thread_message.Value = "Houve um erro ao gerar a senha. Tente novamente.";
                    }
                    else
                    {
                        string retorno = so.FacadeBO.comandaBO.GerarSenhaParaMesa(codMesa);
                        dft_thread_message.Value = retorno;

                        cms_carregar_mesas_comandas(codMesa);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                dft_thread_message.Value = "Houve um erro ao gerar a senha: " + ex.Message;
            }

            client_session_page.Value = Page_GerarSenha;
        }

        /// <summary>
        /// Unlinks the comanda whose code the client placed in CodComandaParaRemover, where a value
        /// that fails to parse becomes 0, and then redraws the table's comandas.
        /// </summary>
        protected void cmm_btn_RemoverMesaDaComanda_Click(object sender, EventArgs e)
        {
            try
            {
                #region serverside - remover comanda da mesa
                int codMesa = 0;
                int.TryParse(btnMesaComanda.Text.Replace("Mesa: ", ""), out codMesa);

                if (codMesa > 0)
                {
                    SessionObject so = Globals.GetSessionObject(Session); //Obtem os dados das variaveis de sessão;

                    if (so.GerouExcecaoConexao)
                    {
                        client_session_page.Value = Page_Generic_Error;
                        dft_thread_message.Value = "Houve um erro ao remover a comanda. Tente novamente.";
                    }
                    else
                    {
                        int codComanda = 0;
                        int.TryParse(CodComandaParaRemover.Value, out codComanda);

                        string retorno = so.FacadeBO.comandaBO.RemoverComandaDaMesa(codComanda);
                        if (retorno != "")
                        {
                            dft_thread_message.Value = retorno;
                        }
                        cms_carregar_mesas_comandas(codMesa);
                    }

                }
                #endregion
            }
            catch (Exception ex)
            {
                dft_thread_message.Value = "Houve um erro ao remover a comanda: " + ex.Message;
            }

            client_session_page.Value = Page_GerarSenha;
        }

        /// <summary>
        /// Redraws the comandas of the table in dft_thread_cod_mesa_atual and then clears that
        /// field, so a later postback does not redraw them again.
        /// </summary>
        protected void cmm_btn_CarregarComandasLigadasMesa_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(dft_thread_cod_mesa_atual.Value))
            {
                int codMesa = dft_thread_cod_mesa_atual.Value.ToInt32();
                cms_carregar_mesas_comandas(codMesa);
                this.dft_thread_cod_mesa_atual.Value = "";


                client_session_page.Value = Page_GerarSenha;
            }

        }

        #endregion

        #region metodos para ajax
        /// <summary>
        /// A static page method that client script can call with session access. Since it cannot
        /// use the page's controls, it repeats the vendor check and returns the timeout text
        /// itself; otherwise it returns the transfer result message from the business object.
        /// </summary>
        [System.Web.Services.WebMethod(EnableSession = true)]
        public static string TransferirComanda(int codMesa, int codComanda)
        {
            SessionObject so = Globals.GetSessionObject(System.Web.HttpContext.Current.Session);
            if ((so.VendedorSessao == null) || (so.VendedorSessao.CODVENDEDOR <= 0))
                return "O tempo de inatividade da sessão foi esgotado. A sessão foi encerrada automaticamente.";
            return so.FacadeBO.comandaBO.TransferirComandaDeMesa(codMesa, codComanda);
        }



        #endregion
        #endregion


    }
}
