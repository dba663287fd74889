/*
 * _CancelarMesa carries NrMesa, NomeVendedor, CodVendedor, IdentificadorPV and a list of
 * _ItensMesa rows. Each row holds Codbarra, Descrnf, a decimal Qtde, Idproduto, Lugarmesa and an
 * Auxiliar flag. Nothing here validates, deduplicates or totals the rows.
 */
using System;
using System.Collections.Generic;

namespace MobComDataTransfer
{
    public class _CancelarMesa
    {
        private int nrMesa;
        /// <summary>
        /// Starts as an empty list, so rows can be added through ItensMesa.Add right after
        /// construction. The setter can still replace it with another list or with null.
        /// </summary>
        private List<_ItensMesa> itensMesa = new List<_ItensMesa>();
        private string nomeVendedor;
        private int codVendedor;
        private int identificadorPV;
        public _CancelarMesa()
        {


        }

        public Int32 NrMesa
        {
            get { return nrMesa; }
            set { nrMesa = value; }
        }

        public List<_ItensMesa> ItensMesa { get { return itensMesa; } set { itensMesa = value; } }
        public String NomeVendedor { get { return nomeVendedor; } set { nomeVendedor = value; } }
        public Int32 CodVendedor { get { return codVendedor; } set { codVendedor = value; } }
        public Int32 IdentificadorPV { get { return identificadorPV; } set { identificadorPV = value; } }
     }

    
    public class _ItensMesa
    {
        private Boolean auxiliar;
        private int idproduto;
        private String codbarra;
        private String descrnf;
        /// <summary>
        /// Qtde is decimal here, whereas PedidoItem keeps qtde as a string, so moving data between
        /// the two needs a conversion outside these types.
        /// </summary>
        private decimal qtde;
        private int lugarmesa;

        public _ItensMesa() { }

        /// <summary>
        /// Takes codbarra and descrnf first, then qtde and idproduto, with lugarMesa and auxiliar
        /// last. This order differs from the field declarations, so positional callers must follow
        /// the signature.
        /// </summary>
        public _ItensMesa(String _codbarra, String _descrnf, decimal _qtde, int _idproduto, int _lugarMesa, Boolean _auxiliar)
        {
            this.codbarra = _codbarra;
            this.descrnf = _descrnf;
            this.qtde = _qtde;
            this.idproduto = _idproduto;
            this.lugarmesa = _lugarMesa;
            this.auxiliar = _auxiliar;
        }
        
        public String Codbarra { get { return codbarra; } set { codbarra = value; } }
        public String Descrnf { get { return descrnf; } set { descrnf = value; } }
        public decimal Qtde { get { return qtde; } set { qtde = value; } }
        public int Idproduto { get { return idproduto; } set { idproduto = value; } }
        public int Lugarmesa { get { return lugarmesa; } set { lugarmesa = value; } }
        public Boolean Auxiliar { get { return auxiliar; } set { auxiliar = value; } }
    }


}
