using Kcms.Class;
using Kcms.Database;
using System;
using System.Data;

namespace Kcms.Solus
{
    public class ProdSerialized
    {
        public int CodProd { get; set; }
        public string CodBarra { get; set; }
        public string DescricaoPDV { get; set; }
        public string Unidade { get; set; }
        public decimal PrecoVenda { get; set; }
    }

    public class Prod : ProdSerialized
    {
        public void Assign(Prod origem)
        {
            CodProd = origem.CodProd;
            CodBarra = origem.CodBarra;
            DescricaoPDV = origem.DescricaoPDV;
            Unidade = origem.Unidade;
            PrecoVenda = origem.PrecoVenda;
        }
    }

    /// <summary>
    /// Busca de produtos do cadastro pelo código de barras.
    /// </summary>
    public class FindProd
    {
        private DatabaseConnection dbConnection;
        private dbUtils dbUtils;

        public FindProd(DatabaseConnection dbConnection, dbUtils dbUtils)
        {
            this.dbConnection = dbConnection;
            this.dbUtils = dbUtils;
        }

        public bool BuscaProduto(ref Prod prod, string codBarra)
        {
            DataSet ds = dbConnection.AsDataset("SELECT CODPROD, CODBARRA, DESCRNF, UNIDADE, PRECOVEND FROM CDPRODUTOS WHERE CODBARRA = " + dbUtils.QuotedStr(codBarra));

            if (ds.Tables[0].Rows.Count == 0)
                return false;

            DataRow row = ds.Tables[0].Rows[0];
            prod.CodProd = ConvertValue.ToInt(row["CODPROD"]);
            prod.CodBarra = ConvertValue.ToString(row["CODBARRA"]);
            prod.DescricaoPDV = ConvertValue.ToString(row["DESCRNF"]);
            prod.Unidade = ConvertValue.ToString(row["UNIDADE"]);
            prod.PrecoVenda = ConvertValue.ToDecimal(row["PRECOVEND"]);
            return true;
        }
    }
}
