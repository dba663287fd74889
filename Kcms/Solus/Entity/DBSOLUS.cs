/*
 * Entity classes that mirror rows of Solus tables, with one public property per column.
 * Consulta.Listar fills them by matching column names to property names exactly. Nullable
 * properties stay null when a cell is NULL, while the others keep 0 or null by default.
 */
using System;

namespace Kcms.Solus.Entity.Entities.DBSOLUS
{
    public class CDVENDEDORES
    {
        public int CODVENDEDOR { get; set; }
        public string NOME { get; set; }
        public string SENHA { get; set; }
    }

    public class CDGENEROS
    {
        public int CODGENERO { get; set; }
        public string DESCRICAO { get; set; }
    }

    public class CDGRUPOS
    {
        /// <summary>
        /// Unlike the other keys, IDGRUPO is int?. Listar converts the cell to int, and a NULL cell
        /// leaves the property null rather than 0.
        /// </summary>
        public int? IDGRUPO { get; set; }
        public int CODGENERO { get; set; }
        public int CODGRUPO { get; set; }
        public string GRUPO { get; set; }
    }

    public class CDSUBGRUPOS
    {
        public int CODGENERO { get; set; }
        public int CODGRUPO { get; set; }
        public int CODSUBGRUPO { get; set; }
        public string DESCRICAO { get; set; }
    }

    public class CDPRODUTOS
    {
        public int CODPROD { get; set; }
        public string CODBARRA { get; set; }
        public string DESCRNF { get; set; }
        public string UNIDADE { get; set; }
        public int CODGENERO { get; set; }
        public int CODGRUPO { get; set; }
        public int CODSUBGRUPO { get; set; }
        /// <summary>
        /// Because prices are nullable, a NULL price stays null instead of reading as 0, and
        /// consumers must handle the two cases differently.
        /// </summary>
        public decimal? PRECOVEND { get; set; }
        public decimal? VALORWEB { get; set; }
        /// <summary>
        /// Flag columns are kept as text, so they arrive exactly as stored and need a conversion
        /// such as ConvertValue.ToBool before use.
        /// </summary>
        public string PUBLICAWEB { get; set; }
        public string PERMFRACIONAR { get; set; }
        public string PRODAUX { get; set; }
        public string PRODGERAAUX { get; set; }
        public string EMBALAGEM { get; set; }
        public string SEPARA_UNIDADES { get; set; }
        public string PESAVEL { get; set; }
    }

    public class CDIMP_REMOTA
    {
        public int CODIMP_REMOTA { get; set; }
        public string DESCRICAO { get; set; }
        public string PORTA { get; set; }
        public string INTERPRETADOR { get; set; }
        public string IMPRESSORA_PADRAO { get; set; }
    }

    public class CDOBSPROD_GRUPO
    {
        public int? CODOBSPROD { get; set; }
        public int IDGRUPO { get; set; }
    }

    public class CDOBSERVACAOPROD
    {
        public int CODOBSPROD { get; set; }
        public string DESCRICAO { get; set; }
    }

    public class PARAM_PONTOVENDA
    {
        public int? IDENTIFICADORPV { get; set; }
        public string DESCRICAO { get; set; }
    }

    public class CMTCOMANDAS
    {
        public int CODCOMANDA { get; set; }
        public int? STATUS { get; set; }
        public int? CODMESA { get; set; }
    }

    public class CMTCOMANDAVDA
    {
        public int ID { get; set; }
        public string CODBARRA { get; set; }
        public string DESCRNF { get; set; }
        public string UNIDADE { get; set; }
        public decimal? QTDE { get; set; }
        public decimal? PRECOVENDA { get; set; }
        public decimal? VLRTOTAL { get; set; }
        public DateTime? DATA { get; set; }
        /// <summary>
        /// HORA is TimeSpan?. Listar assigns TimeSpan cells without conversion, so the query must
        /// yield a TimeSpan for this column.
        /// </summary>
        public TimeSpan? HORA { get; set; }
    }

    /// <summary>
    /// Item auxiliar da comanda: as mesmas colunas de CMTCOMANDAVDA.
    /// </summary>
    public class CMTCOMANDAVDAAUX : CMTCOMANDAVDA
    {
    }
}
