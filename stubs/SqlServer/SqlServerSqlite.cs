// Stand-in do SQL Server: SQL Server não pode ser instalado aqui. Esta fábrica ADO.NET entrega cada comando
// ao SQLite (Mono.Data.Sqlite), com o banco em <Pasta>/<Initial Catalog>.sqlite, traduzindo as formas de T-SQL
// que o projeto envia e devolvendo os tipos CLR do SQL Server para os tipos declarados das colunas.
using Kcms.Database;
using Mono.Data.Sqlite;
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;

[assembly: PreApplicationStartMethod(typeof(SqlServer.SqlServerSqlite), "Iniciar")]

namespace SqlServer
{
    public class SqlServerSqlite : DbProviderFactory
    {
        public static readonly SqlServerSqlite Instance = new SqlServerSqlite();

        /// <summary>
        /// Pasta dos bancos (App_Data da raiz da aplicação, por padrão).
        /// </summary>
        public static string Pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");

        /// <summary>
        /// Coloca o stand-in no lugar do SQL Server para todas as conexões do Kcms.Database.
        /// </summary>
        public static void Iniciar()
        {
            DatabaseConnection.Fabrica = Instance;
        }

        public override DbConnection CreateConnection()
        {
            return new Conexao();
        }

        /// <summary>
        /// Traduz as formas de T-SQL usadas pelo projeto para o SQLite.
        /// </summary>
        public static string Traduzir(string sql)
        {
            Match top = Regex.Match(sql, @"^\s*select\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success)
                sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;

            sql = Regex.Replace(sql, @"\bisnull\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bgetdate\s*\(\s*\)", "strftime('%Y-%m-%dT%H:%M:%S', 'now', 'localtime')", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"cast\s*\(\s*([\w.]+)\s+as\s+datetime\s*\)\s*\+\s*cast\s*\(\s*([\w.]+)\s+as\s+datetime\s*\)",
                "datetime(date($1) || ' ' || time($2))", RegexOptions.IgnoreCase);
        }
    }

    internal class Conexao : DbConnection
    {
        private readonly SqliteConnection sqlite = new SqliteConnection();
        private string connectionString;

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value;
                // Only Initial Catalog is read from the connection string. Server, credentials and
                // every other key are ignored, whereas SqlConnection uses them to connect.
                string banco = new DbConnectionStringBuilder() { ConnectionString = value }["Initial Catalog"].ToString();
                sqlite.ConnectionString = "Data Source=" + Path.Combine(SqlServerSqlite.Pasta, banco + ".sqlite") + ";FailIfMissing=True";
            }
        }

        public override string Database { get { return sqlite.Database; } }
        public override string DataSource { get { return sqlite.DataSource; } }
        public override string ServerVersion { get { return sqlite.ServerVersion; } }
        public override ConnectionState State { get { return sqlite.State; } }
        public override void ChangeDatabase(string databaseName) { sqlite.ChangeDatabase(databaseName); }
        public override void Close() { sqlite.Close(); }
        public override void Open() { sqlite.Open(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return sqlite.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return new Comando(sqlite.CreateCommand()); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                sqlite.Dispose();
            base.Dispose(disposing);
        }
    }

    internal class Comando : DbCommand
    {
        private readonly SqliteCommand sqlite;

        public Comando(SqliteCommand sqlite)
        {
            this.sqlite = sqlite;
        }

        public override string CommandText { get; set; }
        /// <summary>
        /// CommandTimeout is stored but never applied and starts at 0, whereas SqlCommand defaults
        /// to 30 seconds and raises an error when a command runs longer.
        /// </summary>
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return sqlite.Parameters; } }
        protected override DbTransaction DbTransaction { get; set; }
        public override void Cancel() { sqlite.Cancel(); }
        /// <summary>
        /// Prepare does nothing here, whereas SqlCommand.Prepare creates a prepared version of the
        /// command on the server.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return sqlite.CreateParameter(); }

        public override int ExecuteNonQuery()
        {
            sqlite.CommandText = SqlServerSqlite.Traduzir(CommandText);
            return sqlite.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using (DbDataReader leitor = ExecuteDbDataReader(CommandBehavior.Default))
            {
                return leitor.Read() ? leitor.GetValue(0) : null;
            }
        }

        /// <summary>
        /// Lê o resultado inteiro numa tabela com os tipos do SQL Server para os tipos declarados das colunas.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // The behavior argument is ignored and the whole result is buffered into a DataTable
            // before a reader is returned. SqlCommand instead streams rows and honours flags such
            // as CloseConnection.
            sqlite.CommandText = SqlServerSqlite.Traduzir(CommandText);
            DataTable tabela = new DataTable();

            using (SqliteDataReader leitor = sqlite.ExecuteReader())
            {
                Type[] tipos = new Type[leitor.FieldCount];
                string[] declarados = new string[leitor.FieldCount];
                for (int i = 0; i < leitor.FieldCount; i++)
                {
                    declarados[i] = leitor.GetDataTypeName(i) ?? "";
                    tipos[i] = TipoClr(declarados[i]);
                    tabela.Columns.Add(leitor.GetName(i), tipos[i]);
                }

                while (leitor.Read())
                {
                    object[] valores = new object[leitor.FieldCount];
                    for (int i = 0; i < leitor.FieldCount; i++)
                        valores[i] = leitor.IsDBNull(i) ? DBNull.Value : Converter(leitor.GetValue(i), tipos[i], declarados[i]);
                    tabela.Rows.Add(valores);
                }
            }

            return tabela.CreateDataReader();
        }

        private static Type TipoClr(string tipoDeclarado)
        {
            string tipo = (tipoDeclarado ?? "").ToUpperInvariant();
            if (tipo.StartsWith("DECIMAL") || tipo.StartsWith("NUMERIC")) return typeof(decimal);
            if (tipo.StartsWith("INT")) return typeof(int);
            if (tipo.StartsWith("DATE")) return typeof(DateTime);
            if (tipo.StartsWith("TIME")) return typeof(TimeSpan);
            if (tipo.Contains("CHAR") || tipo.StartsWith("TEXT")) return typeof(string);
            return typeof(object);
        }

        private static object Converter(object valor, Type tipo, string declarado)
        {
            // DECIMAL(p,s) volta com s casas, como no SQL Server
            Match escala = Regex.Match(declarado, @"^(?:DECIMAL|NUMERIC)\s*\(\s*\d+\s*,\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
            if (escala.Success)
                return decimal.Parse(Convert.ToDecimal(valor, CultureInfo.InvariantCulture).ToString("F" + escala.Groups[1].Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            if (tipo == typeof(TimeSpan))
                return valor is DateTime ? ((DateTime)valor).TimeOfDay : TimeSpan.Parse(Convert.ToString(valor, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            if (tipo == typeof(DateTime) && !(valor is DateTime))
                return DateTime.Parse(Convert.ToString(valor, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            return tipo == typeof(object) ? valor : Convert.ChangeType(valor, tipo, CultureInfo.InvariantCulture);
        }
    }
}
