using BrilalinComun;

namespace ObdeBex
{
    /// <summary>
    /// Número e importe de los pedidos de una moneda, para el resumen de actividades.
    /// </summary>
    public class TmspResumenDePedidosPorMoneda
    {
        public TmspBoMoneda Moneda { get; set; }
        /// <summary>
        /// Net plus taxes minus withholdings, summed over this currency's orders.
        /// </summary>
        public decimal MontoPedidos { get; set; }
        public int NumeroPedidos { get; set; }
    }
}
