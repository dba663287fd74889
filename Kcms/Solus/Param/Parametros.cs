/*
 * Loads the Solus settings from three single-row tables into typed properties. Parametros creates
 * one reader per table, but constructing a reader only stores the connection and table name.
 * Nothing is read until Open is called on each reader, which runs SELECT * and hands the first row
 * to that subclass's Carregar. Until then, every property holds its default of 0, false or null.
 */
using Kcms.Class;
using Kcms.Database;
using System;
using System.Data;

namespace Kcms.Solus.Param
{
    public enum enmTipoImpRemota
    {
        Servico = 0,
        enmTipoImpRemotaMobile = 1
    }

    /// <summary>
    /// Parâmetros do Solus lidos das tabelas PARAM_GERAL, PARAM_VENDAS e PARAM_PDVGERAL.
    /// </summary>
    public class Parametros
    {
        public ParamGeral Geral { get; private set; }
        public ParamVendas Vendas { get; private set; }
        public ParamPdvGeral PdvGeral { get; private set; }

        public Parametros(DatabaseConnection dbConnection)
        {
            Geral = new ParamGeral(dbConnection);
            Vendas = new ParamVendas(dbConnection);
            PdvGeral = new ParamPdvGeral(dbConnection);
        }
    }

    /// <summary>
    /// This base class keeps the connection and table name, so a subclass only has to map columns
    /// to properties in Carregar.
    /// </summary>
    public abstract class ParamTabela
    {
        private DatabaseConnection dbConnection;
        private string tabela;

        protected ParamTabela(DatabaseConnection dbConnection, string tabela)
        {
            this.dbConnection = dbConnection;
            this.tabela = tabela;
        }

        /// <summary>
        /// Lê a linha única da tabela de parâmetros.
        /// </summary>
        public void Open()
        {
            // Carregar looks up columns by name, so a missing column makes the DataRow indexer
            // throw ArgumentException. An empty table throws before any property is set.
            DataTable dt = dbConnection.AsDataset("SELECT * FROM " + tabela).Tables[0];
            if (dt.Rows.Count == 0)
                throw new ArgumentException("Parâmetros não cadastrados em " + tabela + ".");
            // Only the first row is used, and any further rows are ignored.
            Carregar(dt.Rows[0]);
        }

        protected abstract void Carregar(DataRow row);
    }

    public class ParamGeral : ParamTabela
    {
        public ParamGeral(DatabaseConnection dbConnection) : base(dbConnection, "PARAM_GERAL") { }

        public enmTipoImpRemota TipoImpRemota { get; set; }
        public string CodBarraProdComplementaConsumacao { get; set; }
        public string CodBarraProdComplemCouvert { get; set; }
        public int DigitsValor { get; set; }
        public int DigitsQtde { get; set; }
        public int DigitsPrecoVenda { get; set; }

        protected override void Carregar(DataRow row)
        {
            // The number is cast to the enum without a range check, so a stored 2 gives a value
            // with no name. NULL gives 0, which is Servico.
            TipoImpRemota = (enmTipoImpRemota)ConvertValue.ToInt(row["TIPOIMPREMOTA"]);
            CodBarraProdComplementaConsumacao = ConvertValue.ToString(row["CODBARRAPRODCOMPLEMENTACONSUMACAO"]);
            CodBarraProdComplemCouvert = ConvertValue.ToString(row["CODBARRAPRODCOMPLEMCOUVERT"]);
            // A NULL or non-numeric digit count becomes 0, and with ToString(decimal, digits) that
            // formats values with no decimals.
            DigitsValor = ConvertValue.ToInt(row["DIGITSVALOR"]);
            DigitsQtde = ConvertValue.ToInt(row["DIGITSQTDE"]);
            DigitsPrecoVenda = ConvertValue.ToInt(row["DIGITSPRECOVENDA"]);
        }
    }

    public class ParamVendas : ParamTabela
    {
        public ParamVendas(DatabaseConnection dbConnection) : base(dbConnection, "PARAM_VENDAS") { }

        public string UrlServicoCardapio { get; set; }
        public int IdEmpresa { get; set; }
        public bool PedeNrPessoas { get; set; }

        protected override void Carregar(DataRow row)
        {
            UrlServicoCardapio = ConvertValue.ToString(row["URLSERVICOCARDAPIO"]);
            IdEmpresa = ConvertValue.ToInt(row["IDEMPRESA"]);
            // The flag is true only for "S", "1", "T" or "TRUE" (any case, trimmed), and NULL
            // reads as false.
            PedeNrPessoas = ConvertValue.ToBool(row["PEDENRPESSOAS"]);
        }
    }

    public class ParamPdvGeral : ParamTabela
    {
        public ParamPdvGeral(DatabaseConnection dbConnection) : base(dbConnection, "PARAM_PDVGERAL") { }

        public bool UsaConsumacao { get; set; }
        public bool IncluirCouvertConsumacao { get; set; }
        public decimal VlrCouvert { get; set; }
        public decimal VlrConsumacao { get; set; }
        public int MinutosOciosa { get; set; }

        protected override void Carregar(DataRow row)
        {
            UsaConsumacao = ConvertValue.ToBool(row["USACONSUMACAO"]);
            IncluirCouvertConsumacao = ConvertValue.ToBool(row["INCLUIRCOUVERTCONSUMACAO"]);
            // A NULL or unparseable amount reads as 0, and the same applies to MinutosOciosa
            // below.
            VlrCouvert = ConvertValue.ToDecimal(row["VLRCOUVERT"]);
            VlrConsumacao = ConvertValue.ToDecimal(row["VLRCONSUMACAO"]);
            MinutosOciosa = ConvertValue.ToInt(row["MINUTOSOCIOSA"]);
        }
    }
}
