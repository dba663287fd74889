/*
 * Groups the order-pad module's business objects behind one object and reads their lookup tables
 * into entity lists. The Facade constructor hands the same DatabaseConnection to all four business
 * objects, and only comandaBO also receives the Parametros. The seller, product and point-of-sale
 * objects send fixed SELECTs to Consulta.Listar, which runs each query, takes the first table of
 * the result and copies every column into the property of the same name on a new entity. Seller
 * login works differently: it reads a single value through dbConnection.SQL and writes the name
 * back into the caller's object.
 */
using Kcms.Database;
using Kcms.Solus.Entity.Entities.DBSOLUS;
using Kcms.Solus.Param;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Kcms.Solus.Comanda.Services
{
    /// <summary>
    /// Ponto de acesso às regras de negócio do módulo de comandas.
    /// </summary>
    public class Facade
    {
        public comandaBO comandaBO { get; private set; }
        public vendedorBO vendedorBO { get; private set; }
        public produtoBO produtoBO { get; private set; }
        public pontoVendaBO pontoVendaBO { get; private set; }

        public Facade(DatabaseConnection dbConnection, Parametros parametros)
        {
            comandaBO = new comandaBO(dbConnection, parametros);
            vendedorBO = new vendedorBO(dbConnection);
            produtoBO = new produtoBO(dbConnection);
            pontoVendaBO = new pontoVendaBO(dbConnection);
        }
    }

    internal static class Consulta
    {
        /// <summary>
        /// Lê o resultado da consulta para uma lista de entidades, casando as colunas com as propriedades de mesmo nome.
        /// </summary>
        public static List<T> Listar<T>(DatabaseConnection dbConnection, string sql) where T : new()
        {
            List<T> lista = new List<T>();
            // Only the first table of the dataset is read, and a result with no rows gives an
            // empty list rather than null.
            DataTable dt = dbConnection.AsDataset(sql).Tables[0];

            foreach (DataRow row in dt.Rows)
            {
                T item = new T();
                foreach (DataColumn coluna in dt.Columns)
                {
                    // GetProperty matches names case-sensitively by default, so a column such as
                    // "nome" never fills NOME and is skipped. A NULL cell is also skipped, which
                    // leaves the property at its default.
                    PropertyInfo propriedade = typeof(T).GetProperty(coluna.ColumnName);
                    if (propriedade == null || row[coluna] is DBNull)
                        continue;

                    // Nullable properties are converted to their underlying type because
                    // Convert.ChangeType cannot target Nullable<int> directly. For example, a
                    // decimal 5 cell bound for CDGRUPOS.IDGRUPO (int?) becomes int 5.
                    Type tipo = Nullable.GetUnderlyingType(propriedade.PropertyType) ?? propriedade.PropertyType;
                    // TimeSpan targets take the cell value unchanged, so the column must already
                    // hold a TimeSpan. Every other type goes through Convert.ChangeType, which
                    // throws when the value cannot be converted.
                    propriedade.SetValue(item, tipo == typeof(TimeSpan) ? row[coluna] : Convert.ChangeType(row[coluna], tipo));
                }
                lista.Add(item);
            }

            return lista;
        }
    }

    public class vendedorBO
    {
        private DatabaseConnection dbConnection;

        public vendedorBO(DatabaseConnection dbConnection)
        {
            this.dbConnection = dbConnection;
        }

        public List<CDVENDEDORES> GetCDVENDEDORES()
        {
            return Consulta.Listar<CDVENDEDORES>(dbConnection, "SELECT CODVENDEDOR, NOME FROM CDVENDEDORES ORDER BY NOME");
        }

        /// <summary>
        /// Confere código e senha do vendedor; quando conferem, preenche o nome.
        /// </summary>
        public bool IsCredencialValida(ref CDVENDEDORES login)
        {
            // The password passes through dbUtils.QuotedStr, while CODVENDEDOR, an int, is
            // concatenated as digits. The single returned value is the seller's name, and
            // IsNullOrEmpty treats both a null and an empty result as a failed match.
            string nome = dbConnection.SQL("SELECT NOME FROM CDVENDEDORES WHERE CODVENDEDOR = " + login.CODVENDEDOR +
                " AND SENHA = " + new dbUtils(dbConnection).QuotedStr(login.SENHA));

            if (string.IsNullOrEmpty(nome))
                return false;

            // NOME is written only on a match, and it is written on the same object the caller
            // passed in. A failed check leaves that object unchanged.
            login.NOME = nome;
            return true;
        }
    }

    public class produtoBO
    {
        private DatabaseConnection dbConnection;

        public produtoBO(DatabaseConnection dbConnection)
        {
            this.dbConnection = dbConnection;
        }

        public List<CDGENEROS> GetCDGENEROS()
        {
            return Consulta.Listar<CDGENEROS>(dbConnection, "SELECT CODGENERO, DESCRICAO FROM CDGENEROS ORDER BY DESCRICAO");
        }

        public List<CDGRUPOS> GetCDGRUPOS()
        {
            return Consulta.Listar<CDGRUPOS>(dbConnection, "SELECT IDGRUPO, CODGENERO, CODGRUPO, GRUPO FROM CDGRUPOS ORDER BY GRUPO");
        }

        public List<CDSUBGRUPOS> GetCDSUBGRUPOS()
        {
            return Consulta.Listar<CDSUBGRUPOS>(dbConnection, "SELECT CODGENERO, CODGRUPO, CODSUBGRUPO, DESCRICAO FROM CDSUBGRUPOS ORDER BY DESCRICAO");
        }

        /// <summary>
        /// Produtos ainda à venda na data e hora informada (já entre aspas).
        /// </summary>
        public List<CDPRODUTOS> GetCDPRODUTOS(string dataHora)
        {
            // dataHora is concatenated into the SQL as given. Products with a NULL DTFIMVENDA (no
            // end date) are always kept, together with those whose end date is at or after that
            // moment.
            return Consulta.Listar<CDPRODUTOS>(dbConnection, "SELECT * FROM CDPRODUTOS WHERE DTFIMVENDA IS NULL OR DTFIMVENDA >= " + dataHora + " ORDER BY DESCRNF");
        }

        public List<CDOBSPROD_GRUPO> GetCDOBSPROD_GRUPO()
        {
            return Consulta.Listar<CDOBSPROD_GRUPO>(dbConnection, "SELECT CODOBSPROD, IDGRUPO FROM CDOBSPROD_GRUPO");
        }

        public List<CDOBSERVACAOPROD> GetCDOBSERVACAOPROD()
        {
            return Consulta.Listar<CDOBSERVACAOPROD>(dbConnection, "SELECT CODOBSPROD, DESCRICAO FROM CDOBSERVACAOPROD ORDER BY DESCRICAO");
        }
    }

    public class pontoVendaBO
    {
        private DatabaseConnection dbConnection;

        public pontoVendaBO(DatabaseConnection dbConnection)
        {
            this.dbConnection = dbConnection;
        }

        /// <summary>
        /// Pontos de venda precedidos do item "SELECIONE" (-1).
        /// </summary>
        public List<PARAM_PONTOVENDA> GetPARAM_PONTOVENDA()
        {
            // The placeholder is added before AddRange, so it is always element 0. An empty
            // PARAM_PONTOVENDA table still yields a one-item list.
            List<PARAM_PONTOVENDA> lista = new List<PARAM_PONTOVENDA>() { new PARAM_PONTOVENDA() { IDENTIFICADORPV = -1, DESCRICAO = "SELECIONE" } };
            lista.AddRange(Consulta.Listar<PARAM_PONTOVENDA>(dbConnection, "SELECT IDENTIFICADORPV, DESCRICAO FROM PARAM_PONTOVENDA ORDER BY IDENTIFICADORPV"));
            return lista;
        }
    }
}
