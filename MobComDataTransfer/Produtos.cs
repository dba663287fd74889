/*
 * Defines serializable record types and a bundle, clsPacoteDados, which holds one array per record
 * type. Each record type is a plain set of properties with a parameterless constructor and a
 * constructor that fills it. Several records carry integer codes with matching names across types,
 * for example codgenero in _Produtos, _Generos, _Grupos and _SubGrupos, but nothing here enforces
 * any link between them or checks that a code exists in another array. ComandaStatus is not part
 * of the bundle and stands on its own.
 */
using System;

namespace MobComDataTransfer
{
    /// <summary>
    /// Marked [Serializable] for runtime serialization. None of its array fields has an initializer
    /// and the constructor sets none, so readers must check each property for null before
    /// iterating.
    /// </summary>
    [Serializable]
    public class clsPacoteDados
    {
        private _Produtos[] _produtos;
        private _Generos[] _generos;
        private _Grupos[] _grupos;
        private _SubGrupos[] _subgrupos;
        private _Garcon[] _garcon;
        private _Observacoes[] _observacoes;
        /// <summary>
        /// Reuses the _Impressora type that FechaMesa also holds, rather than a record type of its
        /// own.
        /// </summary>
        private _Impressora[] _impressoras;
        private _ObsGrupo[] _obsgrupo;
        private _UsuariosAdm[] _administrador;
        private _UsuarioOper[] _operador;

        public clsPacoteDados() { }

        public _Produtos[] produtos
        {
            get { return _produtos; }
            set { _produtos = value; }
        }

        public _Generos[] generos
        {
            get { return _generos; }
            set { _generos = value; }
        }

        public _Grupos[] grupos
        {
            get { return _grupos; }
            set { _grupos = value; }
        }

        public _SubGrupos[] subgrupos
        {
            get { return _subgrupos; }
            set { _subgrupos = value; }
        }

        public _Garcon[] garcon
        {
            get { return _garcon; }
            set { _garcon = value; }
        }

        public _Observacoes[] observacoes
        {
            get { return _observacoes; }
            set { _observacoes = value; }
        }

        public _Impressora[] impressoras
        {
            get { return _impressoras; }
            set { _impressoras = value; }
        }

        public _ObsGrupo[] obsgrupo
        {
            get { return _obsgrupo; }
            set { _obsgrupo = value; }
        }

        public _UsuariosAdm[] Administrador
        {
            get { return _administrador; }
            set { _administrador = value; }
        }

        public _UsuarioOper[] Operador
        {
            get { return _operador; }
            set { _operador = value; }
        }
    }


    /// <summary>
    /// Each instance keeps codprod as an int and codbarra as a string. The two are stored
    /// independently and nothing checks that they agree.
    /// </summary>
    [Serializable]
    public class _Produtos
    {
        private Boolean _auxiliar;
        private int _codprod;
        private string _codbarra;
        private string _descNf;
        private bool _fracionar;
        private Int32 _codgenero;
        private Int32 _idgrupo;
        private Int32 _idsubgrupo;

        /// <summary>
        /// Parameters arrive in a different order from the assignments and properties, with
        /// aAuxiliar last. Four parameters are integers in a row, so a positional mix-up compiles
        /// silently.
        /// </summary>
        public _Produtos(int aCodProd, string aCodBarra, string aDescNf, bool aFracionar, Int32 aCodGenero, Int32 aIdGrupo, Int32 aIdSubgrupo,
            Boolean aAuxiliar)
        {
            this._codbarra = aCodBarra;
            this._codgenero = aCodGenero;
            this._codprod = aCodProd;
            this._descNf = aDescNf;
            this._fracionar = aFracionar;
            this._idgrupo = aIdGrupo;
            this._idsubgrupo = aIdSubgrupo;
            this._auxiliar = aAuxiliar;
        }

        public _Produtos() { }

        public Boolean Auxiliar
        {
            get { return _auxiliar; }
            set { _auxiliar = value; }
        }


        public int codprod
        {
            get { return _codprod; }
            set { _codprod = value; }
        }

        public string codbarra
        {
            get { return _codbarra; }
            set { _codbarra = value; }
        }

        public string descNf
        {
            get { return _descNf; }
            set { _descNf = value; }
        }

        public bool fracionar
        {
            get { return _fracionar; }
            set { _fracionar = value; }
        }

        public Int32 codgenero
        {
            get { return _codgenero; }
            set { _codgenero = value; }
        }

        
        public Int32 idgrupo
        {
            get { return _idgrupo; }
            set { _idgrupo = value; }
        }

        public Int32 idsubgrupo
        {
            get { return _idsubgrupo; }
            set { _idsubgrupo = value; }
        }
    }


    [Serializable]
    public class _Generos
    {
        private Int32 _codgenero;
        private string _descricao;

        public _Generos(Int32 aCodGenero, string aDescricao) { this._codgenero = aCodGenero; this._descricao = aDescricao; }

        public _Generos() { }

        public Int32 codgenero
        {
            get { return _codgenero; }
            set { _codgenero = value; }
        }

        public string descricao
        {
            get { return _descricao; }
            set { _descricao = value; }
        }
    }


    [Serializable]
    public class _Grupos
    {
        private Int32 _codgrupo;
        private Int32 _codgenero;
        private string _descricao;

        /// <summary>
        /// Stores aIdGrupo in _codgrupo, which the idgrupo property exposes. The field and the
        /// property have different names but hold the same value.
        /// </summary>
        public _Grupos(Int32 aIdGrupo, Int32 aCodGenero, string aDescricao)
        {
            this._codgrupo = aIdGrupo;
            this._descricao = aDescricao;
            this._codgenero = aCodGenero;
        }

        public _Grupos() { }

        public Int32 idgrupo
        {
            get { return _codgrupo; }
            set { _codgrupo = value; }
        }

        public string descricao
        {
            get { return _descricao; }
            set { _descricao = value; }
        }

        public Int32 Codgenero
        {
            get { return _codgenero; }
            set { _codgenero = value; }
        }
    }


    [Serializable]
    public class _SubGrupos
    {
        private Int32 _codsubgrupo;
        private Int32 _codgenero;
        private Int32 _codgrupo;
        private string _descricao;

        /// <summary>
        /// Takes the idsubgrupo value, then Codgrupo, then Codgenero. This is the reverse of the
        /// codgen, codgrp order in the _ObsGrupo constructor, and since all of them are Int32, a
        /// swapped argument is not caught by the compiler.
        /// </summary>
        public _SubGrupos(Int32 aIdSubGrupo, Int32 acodgrupo, Int32 acodgenero, string aDescricao)
        {
            this._codsubgrupo = aIdSubGrupo;
            this._codgenero = acodgenero;
            this._codgrupo = acodgrupo;
            this._descricao = aDescricao;
        }

        public _SubGrupos() { }

        public Int32 idsubgrupo
        {
            get { return _codsubgrupo; }
            set { _codsubgrupo = value; }
        }

        public string descricao
        {
            get { return _descricao; }
            set { _descricao = value; }
        }

        public Int32 Codgenero
        {
            get { return _codgenero; }
            set { _codgenero = value; }
        }

        public Int32 Codgrupo
        {
            get { return _codgrupo; }
            set { _codgrupo = value; }
        }
    }


    [Serializable]
    public class _Garcon
    {
        private Int32 _idgarcon;
        private string _nomegarcon;
        private string _senhagarcon;


        /// <summary>
        /// senhagarcon is stored and returned exactly as given. Nothing here transforms or checks
        /// it.
        /// </summary>
        public _Garcon(Int32 aIdGarcon, string aNomeGarcon, string aSenhaGarcon)
        {
            this._idgarcon = aIdGarcon;
            this._nomegarcon = aNomeGarcon;
            this._senhagarcon = aSenhaGarcon;
        }

        public _Garcon() { }

       
        
        public Int32 idgarcon
        {
            get { return _idgarcon; }
            set { _idgarcon = value; }
        }

        public string nomegarcon
        {
            get { return _nomegarcon; }
            set { _nomegarcon = value; }
        }

        public string senhagarcon
        {
            get { return _senhagarcon; }
            set { _senhagarcon = value; }
        }
    }

    [Serializable]
    public class _Observacoes
    {
        private Int32 _codobsprod;
        private string _descricao;

        public _Observacoes(Int32 aCodObsProd, string aDescricao)
        {
            this._codobsprod = aCodObsProd;
            this._descricao = aDescricao;
        }

        public _Observacoes() { }

        

        public Int32 codobsprod
        {
            get { return _codobsprod; }
            set { _codobsprod = value; }
        }

        public string descricao
        {
            get { return _descricao; }
            set { _descricao = value; }
        }
        
    }

    /// <summary>
    /// Pairs two Int32 values. Statuscomanda is a bare integer, and which numbers are meaningful is
    /// decided outside this type.
    /// </summary>
    [Serializable]
    public class ComandaStatus
    {

        private Int32 _codcomanda;

        public Int32 Codcomanda
        {
            get { return _codcomanda; }
            set { _codcomanda = value; }
        }
        private Int32 _statuscomanda;

        public Int32 Statuscomanda
        {
            get { return _statuscomanda; }
            set { _statuscomanda = value; }
        }

        public ComandaStatus() { }

        /// <summary>
        /// The parameter names equal the field names, so the this. prefix is what makes these
        /// assignments reach the fields. Without it, each line would assign a parameter to itself
        /// and both fields would stay 0.
        /// </summary>
        public ComandaStatus(Int32 _codcomanda, Int32 _statuscomanda) { 
            this._codcomanda = _codcomanda;
            this._statuscomanda = _statuscomanda;
        }

    }

    [Serializable]
    public class _ObsGrupo
    {
        #region Propriedades
        /// <summary>
        /// Idgrupo and Codgrp are two separate Int32 values with separate fields. Nothing here
        /// relates one to the other.
        /// </summary>
        private int idgrupo;

        public int Idgrupo
        {
            get { return idgrupo; }  set { idgrupo = value; }
        }

        private Int32 codobsprod;

        public Int32 Codobsprod
        {
            get { return codobsprod; }  set { codobsprod = value; }
        }

        private Int32 codgrp;
        public Int32 Codgrp
        {
            get { return codgrp; }  set { codgrp = value; }
        }


        private Int32 codgen;
        public Int32 Codgen
        {
            get { return codgen; }  set { codgen = value; }
        }

        #endregion


        public _ObsGrupo()
        {
        }


        /// <summary>
        /// Takes idgrupo, codgen, codgrp, codobsprod in that order, though the body assigns them in
        /// another order. As in ComandaStatus, the parameters shadow the fields, so this. is
        /// required.
        /// </summary>
        public _ObsGrupo(int idgrupo, int codgen, int codgrp, Int32 codobsprod)
        {
            this.codobsprod  = codobsprod;
            this.idgrupo = idgrupo;
            this.codgen = codgen;
            this.codgrp = codgrp;
        }

    }


    [Serializable]
    public class _UsuariosAdm
    {
        /// <summary>
        /// Both values are plain strings stored as given. The parameterless constructor leaves them
        /// null.
        /// </summary>
        private string userAdm;
        private string passAdm;

        public _UsuariosAdm() { }

        public _UsuariosAdm(string user, string pass)
        {
            this.userAdm = user;
            this.passAdm = pass;
        }

        public string UserAdm
        {
            get { return userAdm; }
            set { userAdm = value; }
        }

        public string PassAdm
        {
            get { return passAdm; }
            set { passAdm = value; }
        }

    }

    [Serializable]
    public class _UsuarioOper
    {
        private string userOper;
        private string passOper;

        public _UsuarioOper() { }

        /// <summary>
        /// The parameter names equal the field names, so this. is required for the assignments to
        /// land on the fields rather than on the parameters.
        /// </summary>
        public _UsuarioOper(string userOper, string passOper)
        {
            this.userOper = userOper;
            this.passOper = passOper;
        }

        public string UserOper
        {
            get { return userOper; }
            set { userOper = value; }
        }

        public string PassOper
        {
            get { return passOper; }
            set { passOper = value; }
        }

    }

}
