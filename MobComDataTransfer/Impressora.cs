/*
 * Defines plain data holders that only store and return values: _Impressora keeps nomeImpressora,
 * endImpressora, IdImpressoraRemota and Interpretador, and _Impressoras wraps an array of them.
 * mdImpRemota exposes similar values as public fields. FechaMesa groups NrMesa, an _Impressora, a
 * PctOrigem, a person count, NmVendedor, a TipoImpressao and two discount values. The types hold
 * each other by reference, so the instance a caller passes in is the one stored and later
 * returned. No member validates, copies or converts anything, so every rule about valid values
 * belongs to the code that fills these objects.
 */
using System;

namespace MobComDataTransfer
{
    public class _Impressora
    {
        private int _IdImpressora;
        private string _nomeImpressora = "";
        private string _endImpressora = "";
        private string _interpretador = "";

        /// <summary>
        /// Takes the id third and the Interpretador value last. Three of the four parameters are
        /// strings, so positional callers must follow this order exactly, because a swap still
        /// compiles.
        /// </summary>
        public _Impressora(string aNomeImpressora, string aEndImpressora, int idImp, string interpRemota)
        {
            _endImpressora = aEndImpressora;
            _nomeImpressora = aNomeImpressora;
            _IdImpressora = idImp;
            _interpretador = interpRemota;
        }

        /// <summary>
        /// Leaves all three strings as empty strings and the id at 0, so reading an unset string
        /// property on a default instance returns "" rather than null.
        /// </summary>
        public _Impressora() 
        { 
        }
        public string nomeImpressora
        {
            get { return _nomeImpressora; }
            set { _nomeImpressora = value; }
        }


        public string endImpressora
        {
            get { return _endImpressora; }
            set { _endImpressora = value; }
        }


        public int IdImpressoraRemota
        {
            get { return _IdImpressora; }
            set { _IdImpressora = value; }
        }


        public string Interpretador
        {
            get { return _interpretador; }
            set { _interpretador = value; }
        }

    }


    public class _Impressoras
    {
        /// <summary>
        /// The constructor and setter store the caller's array reference as is, so later changes to
        /// that array show through impRemotas, and a null argument leaves the property null.
        /// </summary>
        private _Impressora[] _impRemotas;

        public _Impressoras(_Impressora[] aImpRemotas)
        {
            _impRemotas = aImpRemotas;
        }
       
        public _Impressora[] impRemotas
        {
            get { return _impRemotas; }
            set { _impRemotas = value; }
        }

    }


    /// <summary>
    /// Unlike the other types here, it exposes public fields instead of properties, and its strings
    /// have no initializer, so they read as null until assigned.
    /// </summary>
    public class mdImpRemota
    {
        public int CodImpRemota;
        public string Descricao;
        public string Interpretador;
        public string Perm_Fechar;
        public string Porta;
    }


    public class FechaMesa
    {
        private int nrMesa;
        private _Impressora impressoraRemota;
        private PctOrigem pacoteOrigem;
        private int nrPessoas;
        private string nmVendedor = "";
        /// <summary>
        /// Neither constructor assigns this field, so it keeps the enum's default value until
        /// TipoImpressao is set.
        /// </summary>
        private Kcms.Solus.Comanda.enmTipoImpressao tipoImpressao;
        /// <summary>
        /// VlrDesconto and PercDesconto are kept as two independent values. Nothing here derives
        /// one from the other or checks which of them is set.
        /// </summary>
        private decimal vlrDesconto;
        private decimal percDesconto;

        /// <summary>
        /// Creates a fresh PctOrigem, so PacoteOrigem is non-null right after construction. The
        /// _Impressora passed in is stored by reference and may be null.
        /// </summary>
        public FechaMesa(int aNrMesa, _Impressora impressora)
        {
            this.pacoteOrigem = new PctOrigem();
            nrMesa = aNrMesa;
            this.impressoraRemota = impressora;
        }

        /// <summary>
        /// Also creates the PctOrigem, but leaves NrMesa at 0 and ImpressoraRemota null until they
        /// are set.
        /// </summary>
        public FechaMesa()
        {
            this.pacoteOrigem = new PctOrigem();
        }

        public _Impressora ImpressoraRemota
        {
            get { return impressoraRemota; }
            set { impressoraRemota = value; }
        }

        public Int32 NrMesa
        {
            get { return nrMesa; }
            set { nrMesa = value; }
        }

        public PctOrigem PacoteOrigem
        {
            get { return pacoteOrigem; }
            set { pacoteOrigem = value; }
        }

        public int NrPessoas
        {
            get { return nrPessoas; }
            set { nrPessoas = value; }
        }

        public string NmVendedor
        {
            get { return nmVendedor; }
            set { nmVendedor = value; }
        }

        public Kcms.Solus.Comanda.enmTipoImpressao TipoImpressao
        {
            get { return tipoImpressao; }
            set { tipoImpressao = value; }
        }

        public decimal VlrDesconto
        {
            get { return vlrDesconto; }
            set { vlrDesconto = value; }
        }

        public decimal PercDesconto
        {
            get { return percDesconto; }
            set { percDesconto = value; }
        }

    }


    public class PctOrigem
    {
        private int codigo;
        /// <summary>
        /// Unlike nmVendedor in FechaMesa, these strings have no initializer, so Descricao and
        /// PontoVenda read as null on a new instance.
        /// </summary>
        private string descricao;
        private int idcdOrigem;
        private int identificadorPV;
        private string pv;

        public PctOrigem()
        {

        }

        public int Codigo
        {
            get { return codigo; }
            set { codigo = value; }
        }

        public string Descricao
        {
            get { return descricao; }
            set { descricao = value; }
        }

        public int IdCdOrigem
        {
            get { return idcdOrigem; }
            set { idcdOrigem = value; }
        }

        public int IdentificadorPV
        {
            get { return identificadorPV; }
            set { identificadorPV = value; }
        }

        public string PontoVenda
        {
            get { return pv; }
            set { pv = value; }
        }

    }
    
}
