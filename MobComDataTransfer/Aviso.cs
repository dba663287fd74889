/*
 * Holds a single text value, set by the constructor and replaceable later through texto.
 */
namespace MobComDataTransfer
{
    public class Aviso
    {

        private string _texto = "";


        public Aviso(string aTexto)
        {
            _texto = aTexto;
        }



        public string texto
        {
            get { return _texto; }
            set { _texto = value; }
        }
    }
}
