/*
 * Holds several integer identifiers, a person count, nomeCliente and a list of PedidoItem entries.
 * The list is exposed directly, so callers add or remove entries through the returned reference
 * rather than through methods of this type.
 */
using System.Collections.Generic;

namespace MobComDataTransfer
{
    public class Pedido
    {
        private int _idPda;
        private int _mesa;
        private int _mesaImp;
        private int _idGarcon;
        private List<PedidoItem> _items = new List<PedidoItem>();
        private int _nrPessoas;
        private string _nomeCliente = "";

        /// <summary>
        /// Replaces the empty list with the caller's list reference, so later changes through
        /// either reference are shared. Passing null leaves items null.
        /// </summary>
        public Pedido(List<PedidoItem> aItems)
        {
            _items = aItems;
        }

        public Pedido()
        {
        }
        public int idPda
        {
            get { return _idPda; }
            set { _idPda = value; }
        }

        public int mesa
        {
            get { return _mesa; }
            set { _mesa = value; }
        }

        public int mesaImp
        {
            get { return _mesaImp; }
            set { _mesaImp = value; }
        }

        public int idGarcon
        {
            get { return _idGarcon; }
            set { _idGarcon = value; }
        }

        public List<PedidoItem> items
        {
            get { return _items; }
            set { _items = value; }
        }

        public int nrPessoas
        {
            get { return _nrPessoas; }
            set { _nrPessoas = value; }
        }

        public string nomeCliente
        {
            get { return _nomeCliente; }
            set { _nomeCliente = value; }
        }
    }
}
