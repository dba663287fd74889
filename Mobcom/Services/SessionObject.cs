/*
 * Holds the per-user state of an ASP.NET session: the current table and comanda numbers, cached
 * catalogue lists, the seller and sales point in use, the couvert and consumption products, and
 * the database access objects. FacadeBO builds its Facade on first read. It opens the connection
 * through OpenDatabaseConnection when none is connected and loads the Parametros, then creates the
 * Facade from both. LimparObjetosSessao drops the cached data, the facade and the parameters, so
 * the next FacadeBO read rebuilds them over the same connection.
 */
using Kcms.Class;
using Kcms.Database;
using Kcms.Functions;
using Kcms.LogEvents;
using Kcms.Solus.Comanda.Services;
using Kcms.Solus.Entity.Entities.DBSOLUS;
using Kcms.Solus.Param;
using MobComDataTransfer;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;

namespace Mobcom.Services
{
    public class SessionObject
    {
        public int codMesa;
        public int codComanda;
        public bool IsPacoteDadosCarregado;
        HttpSessionState sessionState;
        public bool GerouExcecaoConexao;
        public Exception ExcecaoConexao;

        DatabaseConnection dbConnection;
        public DatabaseConnection DbConnection
        {
            get { return dbConnection; }
            set { dbConnection = value; }
        }

        public bool pedNrPessoas;
        public int vlrNrPessoas = 0;

        Facade facadeBO;
        /// <summary>
        /// Built once per session and then reused. If opening the connection, loading the
        /// parameters or constructing the Facade throws, the exception reaches the caller and
        /// facadeBO stays null, so the next read tries again.
        /// </summary>
        public Facade FacadeBO
        {
            get
            {
                try
                {
                    if (facadeBO == null)
                    {
                        // A connection object that exists but reports not connected is replaced by
                        // a new one rather than reused.
                        if (dbConnection == null || dbConnection.Status == enmDatabaseStatus.enmDatabaseNotConnected)
                            OpenDatabaseConnection();

                        // Parameters are loaded only when absent, so parameters already assigned
                        // through PARAM_SOLUS go to the Facade as they are. The three groups are
                        // opened on the same connection before the Facade receives them.
                        if (PARAM_SOLUS == null)
                        {
                            PARAM_SOLUS = new Parametros(this.dbConnection);
                            this.PARAM_SOLUS.Geral.Open();
                            this.PARAM_SOLUS.Vendas.Open();
                            this.PARAM_SOLUS.PdvGeral.Open();
                        }

                        facadeBO = new Facade(this.dbConnection,this.PARAM_SOLUS);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return facadeBO;
            }
        }

        CDVENDEDORES _vendedorSessao;
        public CDVENDEDORES VendedorSessao
        {
            get { return _vendedorSessao; }
            set { _vendedorSessao = value; }
        }

        List<CDVENDEDORES> _CDVENDEDORES;
        /// <summary>
        /// Like the other catalogue lists below, reading this one never yields null: an empty list
        /// is created on first read and kept, so callers can add to it directly. Assigning null
        /// just makes the next read create a new empty list.
        /// </summary>
        public List<CDVENDEDORES> CDVENDEDORES
        {
            get
            {
                if (_CDVENDEDORES == null)
                {
                    _CDVENDEDORES = new List<CDVENDEDORES>();
                }
                return _CDVENDEDORES;
            }
            set { _CDVENDEDORES = value; }
        }

        List<CDGENEROS> _CDGENEROS;
        public List<CDGENEROS> CDGENEROS
        {
            get
            {
                if (_CDGENEROS == null)
                    _CDGENEROS = new List<CDGENEROS>();
                return _CDGENEROS;
            }
            set { _CDGENEROS = value; }
        }

        List<CDGRUPOS> _CDGRUPOS;
        public List<CDGRUPOS> CDGRUPOS
        {
            get
            {
                if (_CDGRUPOS == null)
                    _CDGRUPOS = new List<CDGRUPOS>();
                return _CDGRUPOS;
            }
            set { _CDGRUPOS = value; }
        }

        List<CDSUBGRUPOS> _CDSUBGRUPOS;
        public List<CDSUBGRUPOS> CDSUBGRUPOS
        {
            get
            {
                if (_CDSUBGRUPOS == null)
                    _CDSUBGRUPOS = new List<CDSUBGRUPOS>();
                return _CDSUBGRUPOS;
            }
            set { _CDSUBGRUPOS = value; }
        }

        List<CDPRODUTOS> _CDPRODUTOS;
        public List<CDPRODUTOS> CDPRODUTOS
        {
            get
            {
                if (_CDPRODUTOS == null)
                    _CDPRODUTOS = new List<CDPRODUTOS>();
                return _CDPRODUTOS;
            }
            set { _CDPRODUTOS = value; }
        }

        List<CDIMP_REMOTA> _CDIMP_REMOTA;
        public List<CDIMP_REMOTA> CDIMP_REMOTA
        {
            get
            {
                if (_CDIMP_REMOTA == null)
                    _CDIMP_REMOTA = new List<CDIMP_REMOTA>();
                return _CDIMP_REMOTA;
            }
            set { _CDIMP_REMOTA = value; }
        }

        List<CDOBSPROD_GRUPO> _CDOBSPROD_GRUPO;
        public List<CDOBSPROD_GRUPO> CDOBSPROD_GRUPO
        {
            get
            {
                if (_CDOBSPROD_GRUPO == null)
                    _CDOBSPROD_GRUPO = new List<CDOBSPROD_GRUPO>();
                return _CDOBSPROD_GRUPO;
            }
            set { _CDOBSPROD_GRUPO = value; }
        }

        List<CDOBSERVACAOPROD> _CDOBSERVACAOPROD;
        public List<CDOBSERVACAOPROD> CDOBSERVACAOPROD
        {
            get 
            {
                if(_CDOBSERVACAOPROD == null)
                    _CDOBSERVACAOPROD = new List<CDOBSERVACAOPROD>();
                return _CDOBSERVACAOPROD;
            }
            set { _CDOBSERVACAOPROD = value; }
        }

        List<PARAM_PONTOVENDA> _CDPONTOVENDA;
        /// <summary>
        /// Unlike the catalogue lists, this one has no empty default and stays null until assigned;
        /// LimparObjetosSessao does not clear it.
        /// </summary>
        public List<PARAM_PONTOVENDA> CDPONTOVENDA
        {
            get { return _CDPONTOVENDA; }
            set { _CDPONTOVENDA = value; }
        }

        PARAM_PONTOVENDA _PONTOVENDA;
        public PARAM_PONTOVENDA PONTOVENDA
        {
            get { return _PONTOVENDA; }
            set { _PONTOVENDA = value; }
        }


        Parametros _PARAM_SOLUS;
        public Parametros PARAM_SOLUS
        {
            get { return _PARAM_SOLUS; }
            set { _PARAM_SOLUS = value; }
        }


        enmTipoImpRemota _tipoImpRemotaSessao;
        public enmTipoImpRemota TipoImpRemotaSessao
        {
            get { return _tipoImpRemotaSessao; }
            set { _tipoImpRemotaSessao = value; }
        }

        public int idCouvCons = -99;

        Kcms.Solus.Prod _prodCouvert;
        public Kcms.Solus.Prod ProdCouvert 
        {
            get { return _prodCouvert; }
            set { _prodCouvert = value; }
        }

        Kcms.Solus.Prod _prodConsumacao;
        public Kcms.Solus.Prod ProdConsumacao
        {
            get { return _prodConsumacao; }
            set { _prodConsumacao = value; }
        }


        /// <summary>
        /// Keeps the session this object belongs to; Globals stores the object in that same session
        /// under "so".
        /// </summary>
        public SessionObject(HttpSessionState session)
        {
            this.sessionState = session;
        }
        


        /// <summary>
        /// Replaces dbConnection with a new SQL Server connection built from the application
        /// settings. It throws an ArgumentException when the new connection reports not connected.
        /// The failed connection stays assigned, so FacadeBO tries to connect again the next time
        /// it builds.
        /// </summary>
        public void OpenDatabaseConnection()
        {
            try
            {
                this.dbConnection = new DatabaseConnection("SqlServer",
                    Mobcom.Properties.Settings.Default.DataBaseName,
                    Mobcom.Properties.Settings.Default.DataBaseServer,
                    Mobcom.Properties.Settings.Default.DataBaseUser,
                    Mobcom.Properties.Settings.Default.DataBasePassword);

                ArgumentException ex = null;

                if (this.dbConnection == null ||
                    this.dbConnection.Status == enmDatabaseStatus.enmDatabaseNotConnected)
                {
                    ex = new ArgumentException("Não foi possível conectar ao banco de dados.");
                }

                if (ex != null)
                    throw ex;
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Resets the cached session data so that the next FacadeBO read reloads the parameters and
        /// rebuilds the Facade. The database connection, codComanda, pedNrPessoas, vlrNrPessoas,
        /// idCouvCons and CDPONTOVENDA keep their values.
        /// </summary>
        public void LimparObjetosSessao()
        {
            IsPacoteDadosCarregado = false;
            codMesa = 0;
            facadeBO = null;
            _vendedorSessao = null;
            _CDVENDEDORES = null;
            _CDGENEROS = null;
            _CDGRUPOS = null;
            _CDSUBGRUPOS = null;
            _CDPRODUTOS = null;
            _CDIMP_REMOTA = null;
            _CDOBSPROD_GRUPO = null;
            _CDOBSERVACAOPROD = null;
            _PONTOVENDA = null;
            _PARAM_SOLUS = null;
            // TipoImpRemotaSessao is set explicitly to Servico after each reset.
            _tipoImpRemotaSessao = Kcms.Solus.Param.enmTipoImpRemota.Servico;
            _prodConsumacao = null;
            _prodCouvert = null;
        }

    }
}
