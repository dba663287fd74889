/*
 * Holds one entry's data as a flat set of properties: identifiers, text fields, two decimal
 * prices, flags, a timestamp and a group of Combo values. The full constructor fills fourteen of
 * these values. Separa_Unidades, Pesavel, DataHora, the four Combo values and IdPedemais are left
 * to their setters. No member validates or converts anything, so consistency between the values,
 * such as CodProd against codBarra, is up to the caller.
 */
using System;

namespace MobComDataTransfer
{
    public class PedidoItem
    {
        private string _codBarra = "";
        /// <summary>
        /// obs and Filtrocomsem have no initializer and are stored by reference. They are null on a
        /// default instance and share contents with whatever array the caller supplied.
        /// </summary>
        private int[] _obs;
        private string _descricao = "";
        private string _obsAdd = "";
        /// <summary>
        /// qtde is held as text, unlike QtdeCombo, which is decimal. Nothing here parses it, so its
        /// format is whatever the caller put in.
        /// </summary>
        private string _qtde = "";
        private int _idMontagem;
        private int _lugarMesa;
        private string[] _filtrocomsem;
        private decimal _precovenda;
        private decimal _precoweb;
        private bool _prodAux;
        /// <summary>
        /// Starts at -1 rather than 0, so a default instance reports -1 from CodProd until a code
        /// is assigned, while the other int fields start at 0.
        /// </summary>
        private int _codProd = -1;
        private string _unidade = "";
        private bool _embalagem;
        private bool _separa_unidades;
        private bool _pesavel;
        /// <summary>
        /// DateTime is a value type and nothing here sets it, so DataHora reads as
        /// DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _dataHora;
        private int _idCombo;
        /// <summary>
        /// NomeCombo, ObsCombo and IdPedemais have no initializer and read as null, unlike the
        /// other strings, which start empty.
        /// </summary>
        private string _nomeCombo;
        private string _obsCombo;
        private decimal _qtdeCombo;
        private string _idPedemais;


        /// <summary>
        /// Parameter order differs from field order, with aQtde second and aObs fourth. Several
        /// parameters of the same type sit next to each other, so positional callers must match
        /// this signature exactly.
        /// </summary>
        public PedidoItem(string aCodBarra, string aQtde, int aIdMontagem, int[] aObs,
            string aObsAdd, string aDescricao, int aLugarMesa, string[] aFiltroComSem, decimal aPrecoVenda, 
            decimal aPrecoWeb, bool aProdAux, int aCodProd, string aUnidade, bool aEmbalagem)
        {
            _codBarra = aCodBarra;
            _idMontagem = aIdMontagem;
            _obs = aObs;
            _obsAdd = aObsAdd;
            _qtde = aQtde;
            _descricao = aDescricao;
            _lugarMesa = aLugarMesa;
            _filtrocomsem = aFiltroComSem;
            _precovenda = aPrecoVenda;
            _precoweb = aPrecoWeb;
            _prodAux = aProdAux;
            _codProd = aCodProd;
            _unidade = aUnidade;
            _embalagem = aEmbalagem;
        }

        /// <summary>
        /// Leaves the initialized strings empty, CodProd at -1, other numbers at 0, flags false,
        /// arrays null and DataHora at its minimum value.
        /// </summary>
        public PedidoItem()
        {
        }

        public string codBarra
        {
            get { return _codBarra; }
            set { _codBarra = value; }
        }

        public int[] obs
        {
            get { return _obs; }
            set { _obs = value; }
        }

        public string obsAdd
        {
            get { return _obsAdd; }
            set { _obsAdd = value; }
        }

        public string qtde
        {
            get { return _qtde; }
            set { _qtde = value; }
        }

        public int idMontagem
        {
            get { return _idMontagem; }
            set { _idMontagem = value; }
        }

        public string descricao
        {
            get { return _descricao; }
            set { _descricao = value; }
        }

        public int LugarMesa
        {
            get { return _lugarMesa; }
            set { _lugarMesa = value; }
        }

        public string[] Filtrocomsem
        {
            get { return _filtrocomsem; }
            set { _filtrocomsem = value; }
        }

        public decimal PrecoVenda
        {
            get { return _precovenda; }
            set { _precovenda = value; }
        }

        public decimal PrecoWeb
        {
            get { return _precoweb; }
            set { _precoweb = value; }
        }

        public bool ProdAux
        {
            get { return _prodAux; }
            set { _prodAux = value; }
        }

        public int CodProd
        {
            get { return _codProd; }
            set { _codProd = value; }
        }

        public string unidade
        {
            get { return _unidade; }
            set { _unidade = value; }
        }

        public bool Embalagem
        {
            get { return _embalagem; }
            set { _embalagem = value; }
        }

        public bool Separa_Unidades
        {
            get { return _separa_unidades; }
            set { _separa_unidades = value; }
        }

        public bool Pesavel
        {
            get { return _pesavel; }
            set { _pesavel = value; }
        }

        public DateTime DataHora
        {
            get { return _dataHora; }
            set { _dataHora = value; }
        }

        public int IdCombo
        {
            get { return _idCombo; }
            set { _idCombo = value; }
        }

        public string NomeCombo
        {
            get { return _nomeCombo; }
            set { _nomeCombo = value; }
        }

        public string ObsCombo
        {
            get { return _obsCombo; }
            set { _obsCombo = value; }
        }

        public decimal QtdeCombo
        {
            get { return _qtdeCombo; }
            set { _qtdeCombo = value; }
        }

        public string IdPedemais
        {
            get { return _idPedemais; }
            set { _idPedemais = value; }
        }

    }
}
