/*
 * Manages tables and tabs, which are all rows of CMTCOMANDAS keyed by CODCOMANDA; a tab is linked
 * to a table through its CODMESA column. Their items live in two parallel tables, CMTCOMANDAVDA
 * and CMTCOMANDAVDAAUX, which are read and counted together. A STATUS of 1 means in use, 3 means
 * the bill was printed, and null or 0 means free. GetStatusComanda is the check that usage,
 * password and linking methods run before they write. Orders and bills reach printing as XML files
 * in an ImpRemota folder; EnviarPedido then inserts the items and opens the table. Every query
 * goes through DatabaseConnection, so each statement runs on its own connection.
 */
using Kcms.Class;
using Kcms.Database;
using Kcms.LogEvents;
using Kcms.Solus.Comanda.ML;
using Kcms.Solus.Entity.Entities.DBSOLUS;
using Kcms.Solus.Param;
using MobComDataTransfer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Kcms.Solus.Comanda.Services
{
    /// <summary>
    /// Regras de negócio das mesas e comandas (CMTCOMANDAS) e de seus itens (CMTCOMANDAVDA e CMTCOMANDAVDAAUX).
    /// </summary>
    public class comandaBO
    {
        /// <summary>
        /// Static, so every instance draws from one generator; GerarSenhaParaMesa is its only user
        /// here.
        /// </summary>
        private static readonly Random aleatorio = new Random();
        private DatabaseConnection dbConnection;
        private Parametros parametros;
        private dbUtils dbUtils;
        /// <summary>
        /// Set by ConfiguraLog. EmitirFechamento writes its XML under this folder, while
        /// EnviarPedido receives its folder as an argument.
        /// </summary>
        private string pasta;

        public LogEvent log;

        /// <summary>
        /// When true, EnviarPedido prices an item with PrecoWeb whenever that value is above zero,
        /// and with PrecoVenda otherwise.
        /// </summary>
        public bool MobcomVendeProdutoPrecoWeb { get; set; }
        /// <summary>
        /// When true, EnviarPedido appends the item's typed note (obsAdd) after the registered
        /// observations.
        /// </summary>
        public bool MobcomAdicionaObsProd { get; set; } = true;

        public comandaBO(DatabaseConnection dbConnection, Parametros parametros)
        {
            this.dbConnection = dbConnection;
            this.parametros = parametros;
            this.dbUtils = new dbUtils(dbConnection);
            // Both the log and pasta start at the application base directory; calling ConfiguraLog
            // later moves both.
            ConfiguraLog(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Define a pasta do log e dos arquivos entregues ao serviço de impressão remota.
        /// </summary>
        public void ConfiguraLog(string caminho)
        {
            pasta = caminho;
            log = new LogEvent(caminho);
        }

        #region Consultas da comanda

        /// <summary>
        /// Returns null when no row exists, and callers treat that as an invalid tab or as zero
        /// people.
        /// </summary>
        private DataRow LerComanda(int codComanda)
        {
            DataTable dt = dbConnection.AsDataset("SELECT * FROM CMTCOMANDAS WHERE CODCOMANDA = " + codComanda).Tables[0];
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// status is pasted inside IN(...) as a SQL list such as "1, 3". The counts from the two
        /// item tables are added, so 2 rows in CMTCOMANDAVDA plus 0 in CMTCOMANDAVDAAUX gives 2,
        /// which is true.
        /// </summary>
        private bool PossuiItens(int codComanda, bool incluirComandasVinculadas, string status)
        {
            string filtro = " WHERE " + FiltroComandas(codComanda, incluirComandasVinculadas) + " AND STATUS IN (" + status + ")";
            return dbConnection.SQL("SELECT (SELECT COUNT(*) FROM CMTCOMANDAVDA" + filtro + ") + (SELECT COUNT(*) FROM CMTCOMANDAVDAAUX" + filtro + ")").ToInt() > 0;
        }

        /// <summary>
        /// codMesa receives the parsed number. codComanda receives the CODMESA stored for that
        /// number, and it is 0 when the parsed number is not above zero.
        /// </summary>
        public void GetCodMesaComanda(string codigo, out int codMesa, out int codComanda)
        {
            codMesa = codigo.ToInt32OrDefault();
            codComanda = codMesa > 0 ? GetCodigoMesaByComanda(codMesa) : 0;
        }

        /// <summary>
        /// Mesa à qual a comanda está vinculada (0 quando não está).
        /// </summary>
        public int GetCodigoMesaByComanda(int codComanda)
        {
            // SQL returns "" both when the row is missing and when CODMESA is null, and ToInt
            // turns that into the documented 0.
            return dbConnection.SQL("SELECT CODMESA FROM CMTCOMANDAS WHERE CODCOMANDA = " + codComanda).ToInt();
        }

        public StatusMesa GetStatusComanda(int codComanda)
        {
            DataRow row = LerComanda(codComanda);

            // A missing row and any HABILITADO other than "S" both count as invalid, ahead of any
            // status check.
            if (row == null || ConvertValue.ToString(row["HABILITADO"]) != "S")
                return StatusMesa.StatusInvalido;

            switch (ConvertValue.ToInt(row["STATUS"]))
            {
                case 1:
                    // Only open items (status 1) of this code itself are counted, not those of
                    // linked tabs, so an open table with no items reads as empty.
                    return PossuiItens(codComanda, false, "1") ? StatusMesa.CONSUMINDO : StatusMesa.COMANDA_VAZIA;
                case 3:
                    return StatusMesa.CONTA_IMPRESSA;
                // Any other value, including 0 and null, reads as free.
                default:
                    return StatusMesa.LIVRE;
            }
        }

        /// <summary>
        /// Retorna "" quando a mesa/comanda pode ser utilizada, ou o motivo pelo qual não pode.
        /// </summary>
        public string VerificaStatusParaUtilizar(int codMesa, int codComanda, out bool pedeNrPessoas)
        {
            pedeNrPessoas = false;

            // Only positive codes are checked, so (5, 0) checks 5 alone. The first invalid or
            // already-billed code ends the loop with its message.
            foreach (int codigo in new int[] { codMesa, codComanda }.Where(c => c > 0))
            {
                StatusMesa status = GetStatusComanda(codigo);
                if (status == StatusMesa.StatusInvalido)
                    return "Comanda " + codigo + " inválida ou desabilitada.";
                if (status == StatusMesa.CONTA_IMPRESSA)
                    return "A conta da comanda " + codigo + " já foi emitida.";
            }

            // The number of people is asked only when the parameter is on and the stored NRPESSOAS
            // of codMesa is 0 or missing.
            pedeNrPessoas = PedeNumPessoas() && getNrPessoasComanda(codMesa) == 0;
            return "";
        }

        public bool PedeNumPessoas()
        {
            return parametros.Vendas.PedeNrPessoas;
        }

        public int getNrPessoasComanda(int codComanda)
        {
            return dbConnection.SQL("SELECT NRPESSOAS FROM CMTCOMANDAS WHERE CODCOMANDA = " + codComanda).ToInt();
        }

        public decimal getValorTotalComanda(int codComanda)
        {
            // Only open rows of CMTCOMANDAVDA are summed; CMTCOMANDAVDAAUX is not included in this
            // total.
            return ConvertValue.ToDecimal(dbConnection.SQL("SELECT SUM(VLRTOTAL) FROM CMTCOMANDAVDA WHERE CODCOMANDA = " + codComanda + " AND STATUS = 1"));
        }

        public decimal getLimiteComanda(int codComanda)
        {
            return ConvertValue.ToDecimal(dbConnection.SQL("SELECT VLRLIMITE FROM CMTCOMANDAS WHERE CODCOMANDA = " + codComanda));
        }

        public DataSet getValoresPadraoByCodComanda(int codComanda)
        {
            return dbConnection.AsDataset("SELECT NRPESSOAS, VLRLIMITE, PAGACOUVERT, VLRDESCONTO FROM CMTCOMANDAS WHERE CODCOMANDA = " + codComanda);
        }

        public bool MesaComComandasVinculadas(int codMesa)
        {
            // True as soon as any row points to this code through CODMESA.
            return dbConnection.SQL("SELECT COUNT(*) FROM CMTCOMANDAS WHERE CODMESA = " + codMesa).ToInt() > 0;
        }

        public bool MesaComItens(int codMesa)
        {
            // Counts open and billed items (1 and 3) of this code only; items of tabs linked to it
            // are left out.
            return PossuiItens(codMesa, false, "1, 3");
        }

        /// <summary>
        /// Senha da mesa; uma comanda vinculada usa a senha da sua mesa.
        /// </summary>
        public string GetSenha(int codMesa, int codComanda)
        {
            // A positive codComanda wins, and codMesa is read only when codComanda is 0 or less.
            return dbConnection.SQL("SELECT SENHA FROM CMTCOMANDAS WHERE CODCOMANDA = " + (codComanda > 0 ? codComanda : codMesa));
        }

        /// <summary>
        /// Confere a senha da mesa/comanda; -1 é a senha do garçom e do cardápio do Pede+.
        /// </summary>
        public bool SenhaValida(int codComanda, int senha)
        {
            // The tab's own code goes in as codMesa and its table as codComanda. So tab 12 linked
            // to table 4 reads the password of 4, and an unlinked tab reads its own.
            string senhaMesa = GetSenha(codComanda, GetCodigoMesaByComanda(codComanda));
            // -1 is accepted without reading anything stored. An empty stored password rejects
            // every other number.
            return senha == -1 || (senhaMesa != "" && senhaMesa == senha.ToString());
        }

        public bool PedidoJaIntegrado(string idPedido)
        {
            string filtro = " WHERE ID_PEDEMAIS = " + dbUtils.QuotedStr(idPedido);
            // A null or empty id returns false before any query runs; otherwise the matching rows
            // of both item tables are counted together.
            return !string.IsNullOrEmpty(idPedido) &&
                dbConnection.SQL("SELECT (SELECT COUNT(*) FROM CMTCOMANDAVDA" + filtro + ") + (SELECT COUNT(*) FROM CMTCOMANDAVDAAUX" + filtro + ")").ToInt() > 0;
        }

        public List<CDIMP_REMOTA> GetCDIMP_REMOTA()
        {
            return Consulta.Listar<CDIMP_REMOTA>(dbConnection, "SELECT CODIMP_REMOTA, DESCRICAO, PORTA, INTERPRETADOR, IMPRESSORA_PADRAO FROM CDIMP_REMOTA ORDER BY CODIMP_REMOTA");
        }

        #endregion

        #region Itens da comanda

        /// <summary>
        /// filtro is a SQL condition without the WHERE keyword. The same columns come from both
        /// tables, each ordered by ID.
        /// </summary>
        private void LerItens(string filtro, out List<CMTCOMANDAVDA> itens, out List<CMTCOMANDAVDAAUX> auxiliares)
        {
            string campos = "SELECT ID, CODBARRA, DESCRNF, UNIDADE, QTDE, PRECOVENDA, VLRTOTAL, DATA, HORA FROM ";
            itens = Consulta.Listar<CMTCOMANDAVDA>(dbConnection, campos + "CMTCOMANDAVDA WHERE " + filtro + " ORDER BY ID");
            auxiliares = Consulta.Listar<CMTCOMANDAVDAAUX>(dbConnection, campos + "CMTCOMANDAVDAAUX WHERE " + filtro + " ORDER BY ID");
        }

        /// <summary>
        /// Itens em aberto da comanda.
        /// </summary>
        public void GetItemsByCODCOMANDA(int codComanda, out List<CMTCOMANDAVDA> itens, out List<CMTCOMANDAVDAAUX> auxiliares)
        {
            LerItens("CODCOMANDA = " + codComanda + " AND STATUS = 1", out itens, out auxiliares);
        }

        /// <summary>
        /// Itens da comanda nos status informados, somente com a senha correta.
        /// </summary>
        public void GetItemsByCODCOMANDAandSTATUSandSenha(int codComanda, List<int> status, int senha,
            out List<CMTCOMANDAVDA> itens, out List<CMTCOMANDAVDAAUX> auxiliares, bool incluirComandasVinculadas)
        {
            // Both lists start empty, so a wrong password yields two empty lists rather than null.
            itens = new List<CMTCOMANDAVDA>();
            auxiliares = new List<CMTCOMANDAVDAAUX>();

            if (SenhaValida(codComanda, senha))
            {
                // The status values are joined into an IN list, so [1, 3] becomes "1, 3".
                LerItens(FiltroComandas(codComanda, incluirComandasVinculadas) + " AND STATUS IN (" + string.Join(", ", status) + ")", out itens, out auxiliares);
            }
        }

        private static string FiltroComandas(int codComanda, bool incluirComandasVinculadas)
        {
            // For 4 with linking on, this yields "(CODCOMANDA = 4 OR CODCOMANDA IN (SELECT
            // CODCOMANDA FROM CMTCOMANDAS WHERE CODMESA = 4))", which covers the table and every
            // tab linked to it.
            return "(CODCOMANDA = " + codComanda + (incluirComandasVinculadas ? " OR CODCOMANDA IN (SELECT CODCOMANDA FROM CMTCOMANDAS WHERE CODMESA = " + codComanda + ")" : "") + ")";
        }

        /// <summary>
        /// Couvert (por pessoa, quando a mesa paga couvert) e complemento até a consumação mínima por pessoa.
        /// </summary>
        public void calcularConsumacaoCouvert(mdValoresCalculo valores)
        {
            DataRow row = LerComanda(valores.codComanda);
            // A missing row means 0 people, so both the couvert and the consumption come out as 0.
            int pessoas = row == null ? 0 : ConvertValue.ToInt(row["NRPESSOAS"]);

            valores.pagaCouvert = row != null && ConvertValue.ToBool(row["PAGACOUVERT"]);
            valores.vlrCouvertCadastrado = parametros.PdvGeral.VlrCouvert;
            valores.vlrConsumacaoCadastrado = parametros.PdvGeral.VlrConsumacao;
            // The couvert is the registered value times the number of people, and it is 0 when the
            // tab does not pay couvert.
            valores.vlrCouvertCalculado = valores.pagaCouvert ? valores.vlrCouvertCadastrado * pessoas : 0;
            valores.vlrConsumacaoCalculado = 0;

            if (valores.usaConsumacao)
            {
                decimal consumido = valores.vlrTotalItens + (valores.incluirCouvertConsumacao ? valores.vlrCouvertCalculado : 0);
                // The complement is the per-person minimum times people, minus what was consumed,
                // floored at 0. With a minimum of 50, 2 people, items of 70 and an included
                // couvert of 10, that is 100 - 80 = 20.
                valores.vlrConsumacaoCalculado = Math.Max(0, valores.vlrConsumacaoCadastrado * pessoas - consumido);
            }
        }

        #endregion

        #region Mapa de mesas

        public string[,] GetCodComandasTodas()
        {
            DataTable dt = dbConnection.AsDataset("SELECT CODCOMANDA, STATUS FROM CMTCOMANDAS WHERE HABILITADO = 'S' ORDER BY CODCOMANDA").Tables[0];
            // Each row holds the code in column 0 and the status as text in column 1, covering
            // enabled tabs in code order.
            string[,] codigos = new string[dt.Rows.Count, 2];

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                codigos[i, 0] = ConvertValue.ToString(dt.Rows[i]["CODCOMANDA"]);
                codigos[i, 1] = ConvertValue.ToInt(dt.Rows[i]["STATUS"]).ToString();
            }

            return codigos;
        }

        private string[] GetCodComandas(string filtroStatus)
        {
            // filtroStatus is appended after AND, so it must be a full SQL condition.
            return dbConnection.AsDataset("SELECT CODCOMANDA FROM CMTCOMANDAS WHERE HABILITADO = 'S' AND " + filtroStatus + " ORDER BY CODCOMANDA")
                .Tables[0].Rows.Cast<DataRow>().Select(r => ConvertValue.ToString(r["CODCOMANDA"])).ToArray();
        }

        public string[] GetCodComandasDisponiveis()
        {
            return GetCodComandas("(STATUS IS NULL OR STATUS = 0)");
        }

        public string[] GetCodComandasEmUso()
        {
            return GetCodComandas("STATUS = 1");
        }

        public string[] GetCodComandasEmCobranca()
        {
            return GetCodComandas("STATUS = 3");
        }

        /// <summary>
        /// Mesas em uso sem item novo há pelo menos os minutos do parâmetro, com o tempo desde o último item (hh:mm).
        /// </summary>
        public string[,] GetCodComandasOciosas()
        {
            // Only open items in CMTCOMANDAVDA are read, and only for enabled tabs that are in
            // use.
            DataTable dt = dbConnection.AsDataset("SELECT v.CODCOMANDA, v.DATA, v.HORA FROM CMTCOMANDAVDA v INNER JOIN CMTCOMANDAS c ON c.CODCOMANDA = v.CODCOMANDA " +
                "WHERE c.STATUS = 1 AND c.HABILITADO = 'S' AND v.STATUS = 1").Tables[0];
            // The server clock is used so that elapsed time is measured against the same clock
            // that stamped DATA and HORA.
            DateTime agora = dbConnection.DateTimeServer();

            // For each tab, its latest item time is the DATA date plus HORA; a null or
            // non-TimeSpan HORA counts as midnight. A tab is idle when the time since that moment
            // is at least MinutosOciosa minutes.
            var ociosas = dt.Rows.Cast<DataRow>()
                .GroupBy(r => ConvertValue.ToInt(r["CODCOMANDA"]))
                .Select(g => new { Codigo = g.Key, Tempo = agora - g.Max(r => ConvertValue.ToDateTime(r["DATA"]).Date + ((r["HORA"] as TimeSpan?) ?? TimeSpan.Zero)) })
                .Where(o => o.Tempo.TotalMinutes >= parametros.PdvGeral.MinutosOciosa)
                .OrderBy(o => o.Codigo)
                .ToList();

            string[,] codigos = new string[ociosas.Count, 2];
            for (int i = 0; i < ociosas.Count; i++)
            {
                codigos[i, 0] = ociosas[i].Codigo.ToString();
                // The hours are total hours, so 1 day, 2 hours and 5 minutes shows as "26:05".
                codigos[i, 1] = ((int)ociosas[i].Tempo.TotalHours).ToString("00") + ":" + ociosas[i].Tempo.Minutes.ToString("00");
            }

            return codigos;
        }

        #endregion

        #region Pedido e conta

        private void GravarXml(string caminho, string nome, object conteudo)
        {
            string pastaImpressao = Path.Combine(caminho, "ImpRemota");
            // Creates the folder when it is missing and does nothing when it already exists.
            Directory.CreateDirectory(pastaImpressao);

            // The millisecond timestamp plus a GUID keeps two files with the same prefix from
            // sharing a name.
            using (FileStream arquivo = File.Create(Path.Combine(pastaImpressao, nome + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N") + ".xml")))
            {
                new XmlSerializer(conteudo.GetType()).Serialize(arquivo, conteudo);
            }
        }

        private static string Numero(decimal valor)
        {
            // The invariant culture always writes "." as the decimal separator, so 12,5 under a
            // Portuguese culture is still written into the SQL as 12.5.
            return valor.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Entrega o pedido ao serviço de impressão remota (XML em caminho\ImpRemota), grava os itens e abre a mesa.
        /// </summary>
        public bool EnviarPedido(Pedido pedido, string caminho, int idPontoVenda, string nomeVendedor,
            List<CDOBSERVACAOPROD> observacoes, out string mensagem, int nrPessoas)
        {
            bool pedeNrPessoas;
            // Only pedido.mesa is checked; the 0 passed as the tab is skipped by
            // VerificaStatusParaUtilizar.
            mensagem = VerificaStatusParaUtilizar(pedido.mesa, 0, out pedeNrPessoas);

            if (mensagem == "" && (pedido.items == null || pedido.items.Count == 0))
                mensagem = "O pedido não possui itens.";

            if (mensagem != "")
                return false;

            // The XML is written before any row is inserted, once the table and the item list have
            // passed their checks.
            GravarXml(caminho, "Pedido_" + pedido.mesa, pedido);

            DateTime agora = dbConnection.DateTimeServer();

            foreach (PedidoItem item in pedido.items)
            {
                decimal qtde = ConvertValue.ToDecimal(item.qtde);
                decimal preco = MobcomVendeProdutoPrecoWeb && item.PrecoWeb > 0 ? item.PrecoWeb : item.PrecoVenda;
                // DateTime.MinValue means the item carries no timestamp, so the server time is
                // used instead.
                DateTime dataHora = item.DataHora == DateTime.MinValue ? agora : item.DataHora;
                string tabela = item.ProdAux ? "CMTCOMANDAVDAAUX" : "CMTCOMANDAVDA";

                // Observation ids are turned into their registered descriptions; unknown ids, or a
                // null observation list, are dropped. The remaining texts are later joined with ",
                // ".
                List<string> obs = (item.obs ?? new int[0])
                    .Select(id => observacoes?.FirstOrDefault(o => o.CODOBSPROD == id)?.DESCRICAO)
                    .Where(o => !string.IsNullOrEmpty(o)).ToList();
                if (MobcomAdicionaObsProd && !string.IsNullOrWhiteSpace(item.obsAdd))
                    obs.Add(item.obsAdd.Trim());

                // The new ID is MAX(ID) + 1 of the target table, taken in the same statement, and
                // COALESCE makes it 1 when the table is empty. The total is rounded to 2 places,
                // so 3 × 4.333 = 12.999 is stored as 13.00. STATUS 1 marks the item open.
                dbConnection.Executar("INSERT INTO " + tabela + " (ID, CODCOMANDA, CODPROD, CODBARRA, DESCRNF, UNIDADE, QTDE, PRECOVENDA, VLRTOTAL, DATA, HORA, STATUS, " +
                    "CODVENDEDOR, LUGARMESA, IDMONTAGEM, ID_COMBO, NOMECOMBO, OBS, IDPONTOVENDA, ID_PEDEMAIS) SELECT COALESCE(MAX(ID), 0) + 1, " +
                    pedido.mesa + ", " + item.CodProd + ", " + dbUtils.QuotedStr(item.codBarra) + ", " + dbUtils.QuotedStr(item.descricao) + ", " +
                    dbUtils.QuotedStr(item.unidade) + ", " + Numero(qtde) + ", " + Numero(preco) + ", " + Numero(Math.Round(qtde * preco, 2)) + ", " +
                    dbUtils.QuotedStr(dbConnection.getDbDateValue(enmTypeDateField.enmTypeDateFieldDate, dataHora)) + ", " +
                    dbUtils.QuotedStr(dbConnection.getDbDateValue(enmTypeDateField.enmTypeDateFieldTime, dataHora)) + ", 1, " +
                    pedido.idGarcon + ", " + item.LugarMesa + ", " + item.idMontagem + ", " + item.IdCombo + ", " + dbUtils.QuotedStr(item.NomeCombo) + ", " +
                    dbUtils.QuotedStr(string.Join(", ", obs)) + ", " + idPontoVenda + ", " + dbUtils.QuotedStr(item.IdPedemais) + " FROM " + tabela);
            }

            // The entry time is set, at minute precision, only when the table was not already
            // open, so adding to an open table keeps its original entry time. NRPESSOAS is filled
            // only when nrPessoas is positive and the stored value is null or 0.
            dbConnection.Executar("UPDATE CMTCOMANDAS SET DHENTRADA_PORTARIA = CASE WHEN STATUS = 1 THEN DHENTRADA_PORTARIA ELSE " +
                dbUtils.QuotedStr(dbConnection.getDbDateValue(enmTypeDateField.enmTypeDateFieldMin, agora)) + " END, STATUS = 1" +
                (nrPessoas > 0 ? ", NRPESSOAS = CASE WHEN ISNULL(NRPESSOAS, 0) = 0 THEN " + nrPessoas + " ELSE NRPESSOAS END" : "") +
                " WHERE CODCOMANDA = " + pedido.mesa);

            return true;
        }

        /// <summary>
        /// Entrega a conta da mesa ao serviço de impressão remota (XML na pasta do log\ImpRemota).
        /// </summary>
        public bool EmitirFechamento(int idPda, int codComanda, _Impressora impressora, int nrPessoas, string nomeGarcom, enmTipoImpressao tipoImpressao)
        {
            FechaMesa fechamento = new FechaMesa(codComanda, impressora);
            fechamento.NrPessoas = nrPessoas;
            fechamento.NmVendedor = nomeGarcom;
            fechamento.TipoImpressao = tipoImpressao;
            // The discount comes from the tab's row; a missing row or null value gives "", which
            // becomes the discount.
            fechamento.VlrDesconto = ConvertValue.ToDecimal(dbConnection.SQL("SELECT VLRDESCONTO FROM CMTCOMANDAS WHERE CODCOMANDA = " + codComanda));
            fechamento.PacoteOrigem.Codigo = idPda;
            fechamento.PacoteOrigem.Descricao = "MOBCOM";

            // The file goes to pasta (set by ConfiguraLog), not to a caller-given folder as in
            // EnviarPedido.
            GravarXml(pasta, "FechaMesa_" + codComanda, fechamento);
            return true;
        }

        /// <summary>
        /// Muda o status da comanda e dos seus itens em aberto.
        /// </summary>
        public void setarStatusComanda(int codComanda, int status)
        {
            // Only this code changes, not tabs linked to it. Among its items, only those in status
            // 1 or 3 follow the new status, and items in any other status keep theirs.
            dbConnection.Executar("UPDATE CMTCOMANDAS SET STATUS = " + status + " WHERE CODCOMANDA = " + codComanda);
            dbConnection.Executar("UPDATE CMTCOMANDAVDA SET STATUS = " + status + " WHERE CODCOMANDA = " + codComanda + " AND STATUS IN (1, 3)");
            dbConnection.Executar("UPDATE CMTCOMANDAVDAAUX SET STATUS = " + status + " WHERE CODCOMANDA = " + codComanda + " AND STATUS IN (1, 3)");
        }

        #endregion

        #region Senha e comandas vinculadas

        public List<CMTCOMANDAS> GetCodigosComandasVinculadasByCodigoMesa(int codMesa)
        {
            return Consulta.Listar<CMTCOMANDAS>(dbConnection, "SELECT CODCOMANDA, STATUS, CODMESA FROM CMTCOMANDAS WHERE CODMESA = " + codMesa + " ORDER BY CODCOMANDA");
        }

        /// <summary>
        /// Gera uma nova senha para a mesa, compartilhada pelas suas comandas vinculadas.
        /// </summary>
        public string GerarSenhaParaMesa(int codMesa)
        {
            if (GetStatusComanda(codMesa) == StatusMesa.StatusInvalido)
                return "Mesa inválida";

            // The upper bound is exclusive, so the password is a number from 1000 to 9999. It is
            // written to the table and to every tab linked to it.
            int senha = aleatorio.Next(1000, 10000);
            dbConnection.Executar("UPDATE CMTCOMANDAS SET SENHA = " + senha + " WHERE CODCOMANDA = " + codMesa + " OR CODMESA = " + codMesa);
            return "Nova senha da mesa " + codMesa + ": " + senha;
        }

        /// <summary>
        /// Mesa com comandas vinculadas em que nem ela nem as comandas têm itens.
        /// </summary>
        public bool MesaVinculadaSemIntens(int codMesa)
        {
            // True only when the table has linked tabs and none of the table or those tabs has an
            // item in status 1 or 3.
            return MesaComComandasVinculadas(codMesa) && !PossuiItens(codMesa, true, "1, 3");
        }

        /// <summary>
        /// Vincula a comanda à mesa; retorna "" ou o motivo da recusa.
        /// </summary>
        public string AdicionarComandaAMesa(int codMesa, int codComanda, bool transferir)
        {
            if (codMesa == codComanda)
                return "Não é possível vincular a mesa a ela mesma.";
            // The table must be valid and must not itself be linked to another table, so links are
            // only one level deep.
            if (GetStatusComanda(codMesa) == StatusMesa.StatusInvalido || GetCodigoMesaByComanda(codMesa) > 0)
                return "Mesa inválida";
            if (GetStatusComanda(codComanda) == StatusMesa.StatusInvalido)
                return "Comanda inválida";
            // A table that already has tabs linked to it cannot become a tab of another table.
            if (MesaComComandasVinculadas(codComanda))
                return "A comanda " + codComanda + " é uma mesa com comandas vinculadas.";

            int mesaAtual = GetCodigoMesaByComanda(codComanda);
            if (mesaAtual == codMesa)
                return "A comanda " + codComanda + " já está vinculada a esta mesa.";
            // A tab linked to a different table moves only when transferir is true.
            if (mesaAtual > 0 && !transferir)
                return "A comanda " + codComanda + " já está vinculada à mesa " + mesaAtual + ".";
            if (MesaComItens(codMesa))
                return "Não é possível vincular comandas a uma mesa com itens.";

            // The tab takes over the table's password, which lets SenhaValida accept the table's
            // password for that tab.
            dbConnection.Executar("UPDATE CMTCOMANDAS SET CODMESA = " + codMesa + ", SENHA = (SELECT SENHA FROM CMTCOMANDAS WHERE CODCOMANDA = " + codMesa +
                ") WHERE CODCOMANDA = " + codComanda);
            return "";
        }

        /// <summary>
        /// Move para a mesa uma comanda vinculada a outra mesa que não tem itens.
        /// </summary>
        public string TransferirComandaDeMesa(int codMesa, int codComanda)
        {
            int mesaAtual = GetCodigoMesaByComanda(codComanda);

            // An unlinked tab passes straight on. A linked tab moves only when its current table
            // has linked tabs and no items in status 1 or 3 on the table or any of its tabs.
            if (mesaAtual > 0 && !MesaVinculadaSemIntens(mesaAtual))
                return "A comanda " + codComanda + " não pode ser transferida: a mesa " + mesaAtual + " possui itens.";

            return AdicionarComandaAMesa(codMesa, codComanda, true);
        }

        public string RemoverComandaDaMesa(int codComanda)
        {
            if (GetCodigoMesaByComanda(codComanda) == 0)
                return "A comanda " + codComanda + " não está vinculada a uma mesa.";

            // Only the link is cleared; the password copied from the table stays on the tab.
            dbConnection.Executar("UPDATE CMTCOMANDAS SET CODMESA = NULL WHERE CODCOMANDA = " + codComanda);
            return "";
        }

        #endregion
    }
}
