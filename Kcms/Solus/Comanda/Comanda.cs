/*
 * Declares the table status and print mode enums of the order-pad module. It also declares a value
 * object that carries the inputs and results of one order's couvert and consumption calculation.
 */
namespace Kcms.Solus.Comanda
{
    public enum StatusMesa
    {
        TODOS = -1,
        StatusInvalido = -1,
        LIVRE = 0,
        CONSUMINDO = 1,
        COMANDA_VAZIA = 2,
        CONTA_IMPRESSA = 3
    }

    public enum enmTipoImpressao
    {
        Individual,
        Consolidada,
        /// <summary>
        /// This is an alias of Consolidada (1), so Detalhada continues at 2 and eCondensadoFinal at
        /// 3.
        /// </summary>
        enmTipoImpConsolidada = Consolidada,
        Detalhada,
        eCondensadoFinal
    }
}

namespace Kcms.Solus.Comanda.ML
{
    /// <summary>
    /// Valores de entrada e resultado do cálculo de couvert e complemento de consumação de uma mesa.
    /// </summary>
    public class mdValoresCalculo
    {
        public bool usaConsumacao;
        public bool incluirCouvertConsumacao;
        public int codComanda;
        public decimal vlrTotalItens;

        /// <summary>
        /// The constructor does not set the fields from here down, so they start at false and 0
        /// until the calculation fills them.
        /// </summary>
        public bool pagaCouvert;
        public decimal vlrCouvertCadastrado;
        public decimal vlrCouvertCalculado;
        public decimal vlrConsumacaoCadastrado;
        public decimal vlrConsumacaoCalculado;

        public mdValoresCalculo(bool usaConsumacao, bool incluirCouvertConsumacao, int codComanda, decimal vlrTotalItens)
        {
            this.usaConsumacao = usaConsumacao;
            this.incluirCouvertConsumacao = incluirCouvertConsumacao;
            this.codComanda = codComanda;
            this.vlrTotalItens = vlrTotalItens;
        }
    }
}
