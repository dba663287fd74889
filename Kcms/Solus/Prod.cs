/*
 * Prod holds a product's barcode, description and unit, and Assign copies those three fields from
 * another Prod. FindProd looks up CDPRODUTOS by barcode and fills an existing Prod. When no row
 * matches, it returns false and leaves the Prod unchanged.
 */
using Kcms.Class;
using Kcms.Database;
using System;
using System.Data;

namespace Kcms.Solus
{
    public class Prod
    {
        public string CodBarra { get; set; }
        public string DescricaoPDV { get; set; }
        public string Unidade { get; set; }

        public void Assign(Prod origem)
        {
            CodBarra = origem.CodBarra;
            DescricaoPDV = origem.DescricaoPDV;
            Unidade = origem.Unidade;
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
            // The barcode is quoted by dbUtils before it is embedded in the query.
            DataSet ds = dbConnection.AsDataset("SELECT CODBARRA, DESCRNF, UNIDADE FROM CDPRODUTOS WHERE CODBARRA = " + dbUtils.QuotedStr(codBarra));

            if (ds.Tables[0].Rows.Count == 0)
                return false;

            DataRow row = ds.Tables[0].Rows[0];
            // Only the first matching row is used, and the DESCRNF column fills DescricaoPDV.
            prod.CodBarra = ConvertValue.ToString(row["CODBARRA"]);
            prod.DescricaoPDV = ConvertValue.ToString(row["DESCRNF"]);
            prod.Unidade = ConvertValue.ToString(row["UNIDADE"]);
            return true;
        }
    }
}
