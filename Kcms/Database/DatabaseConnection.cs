/*
 * Builds a SQL Server-style connection string and opens a new ADO.NET connection from the static
 * factory on every call, disposing it when the statement ends. Callers get results in one of three
 * shapes: the first value as text (SQL), the number of affected rows (Executar), or a DataSet
 * holding a single table named "Table" (AsDataset). The date helpers turn a DateTime into
 * invariant strings that callers embed in SQL text, and dbUtils quotes strings for the same
 * purpose.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;

namespace Kcms.Database
{
    public enum enmDatabaseStatus
    {
        /// <summary>
        /// Shares the value 0 with Disconnected, so the two compare equal.
        /// </summary>
        enmDatabaseNotConnected = 0,
        Disconnected = 0,
        Connected = 1
    }

    public enum enmTypeDateField
    {
        /// <summary>
        /// Min keeps the date and time to the minute, Date keeps only the date, and Time keeps only
        /// the time of day.
        /// </summary>
        enmTypeDateFieldMin,
        enmTypeDateFieldDate,
        enmTypeDateFieldTime
    }

    /// <summary>
    /// Conexão com o banco de dados do Solus. Guarda a string de conexão e abre uma conexão ADO.NET a cada chamada.
    /// </summary>
    public class DatabaseConnection
    {
        /// <summary>
        /// Fábrica ADO.NET usada por todas as conexões (SQL Server por padrão).
        /// </summary>
        public static DbProviderFactory Fabrica = SqlClientFactory.Instance;

        private readonly string connectionString;

        private enmDatabaseStatus status = enmDatabaseStatus.Disconnected;
        public enmDatabaseStatus Status
        {
            get { return status; }
        }

        public DatabaseConnection(string tipoBanco, string nomeBanco, string servidor, string usuario, string senha)
        {
            connectionString = "Data Source=" + servidor + ";Initial Catalog=" + nomeBanco + ";User ID=" + usuario + ";Password=" + senha;

            try
            {
                // The connection is opened and closed at once just to set Status. Any exception
                // leaves Status as Disconnected, so the constructor does not throw when it cannot
                // connect.
                using (AbrirConexao())
                {
                    status = enmDatabaseStatus.Connected;
                }
            }
            catch
            {
                status = enmDatabaseStatus.Disconnected;
            }
        }

        #region Execução

        private DbConnection AbrirConexao()
        {
            // Fabrica is static, so replacing it changes the provider for every instance from its
            // next call on.
            DbConnection conexao = Fabrica.CreateConnection();
            conexao.ConnectionString = connectionString;
            conexao.Open();
            return conexao;
        }

        private object Escalar(string sql)
        {
            using (DbConnection conexao = AbrirConexao())
            using (DbCommand comando = conexao.CreateCommand())
            {
                comando.CommandText = sql;
                return comando.ExecuteScalar();
            }
        }

        /// <summary>
        /// Primeira coluna da primeira linha como texto ("" quando não houver).
        /// </summary>
        public string SQL(string sql)
        {
            object valor = Escalar(sql);
            // Both a missing row (null) and a database null (DBNull) come back as "".
            return (valor == null || valor is DBNull) ? "" : Convert.ToString(valor);
        }

        /// <summary>
        /// Executa um comando sem retorno e devolve o número de linhas afetadas.
        /// </summary>
        public int Executar(string sql)
        {
            using (DbConnection conexao = AbrirConexao())
            using (DbCommand comando = conexao.CreateCommand())
            {
                comando.CommandText = sql;
                return comando.ExecuteNonQuery();
            }
        }

        public DataSet AsDataset(string sql)
        {
            DataSet ds = new DataSet();
            DataTable tabela = ds.Tables.Add("Table");

            using (DbConnection conexao = AbrirConexao())
            using (DbCommand comando = conexao.CreateCommand())
            {
                comando.CommandText = sql;
                using (DbDataReader leitor = comando.ExecuteReader())
                {
                    for (int i = 0; i < leitor.FieldCount; i++)
                    {
                        // nomes repetidos ganham um número, como no preenchimento de um DataAdapter
                        string nome = leitor.GetName(i);
                        // A repeated name gets the first free suffix: a second ID becomes ID1, and
                        // a third becomes ID2.
                        for (int n = 1; tabela.Columns.Contains(nome); n++)
                            nome = leitor.GetName(i) + n;
                        // When the provider reports no type, the column is typed as object.
                        tabela.Columns.Add(nome, leitor.GetFieldType(i) ?? typeof(object));
                    }

                    object[] valores = new object[leitor.FieldCount];
                    while (leitor.Read())
                    {
                        leitor.GetValues(valores);
                        tabela.Rows.Add(valores);
                    }
                }
            }

            return ds;
        }

        #endregion

        #region Datas

        public DateTime DateTimeServer()
        {
            // Returns the database server's clock rather than the web server's.
            return Convert.ToDateTime(Escalar("SELECT GETDATE()"));
        }

        public string getDbDateValue(enmTypeDateField tipo, DateTime data)
        {
            switch (tipo)
            {
                case enmTypeDateField.enmTypeDateFieldDate:
                    // The time part is always 00:00:00, in the form yyyy-MM-ddT00:00:00.
                    return data.ToString("yyyy-MM-dd'T'00:00:00", CultureInfo.InvariantCulture);
                case enmTypeDateField.enmTypeDateFieldTime:
                    return data.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                default:
                    // The seconds are written as 00, so two times within the same minute produce
                    // the same text.
                    return data.ToString("yyyy-MM-dd'T'HH:mm:00", CultureInfo.InvariantCulture);
            }
        }

        #endregion
    }

    public class dbUtils
    {
        public dbUtils(DatabaseConnection dbConnection)
        {
        }

        public string QuotedStr(string valor)
        {
            // Null becomes an empty literal (''), and each single quote is doubled, so copo d'água
            // becomes 'copo d''água'.
            return "'" + (valor ?? "").Replace("'", "''") + "'";
        }
    }
}
