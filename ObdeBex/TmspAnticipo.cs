/*
 * Splits an advance payment total into a net amount and a tax amount. When the customer is charged
 * taxes, the split uses the company's receivables VAT rate. Both constructors load the company
 * preferences, from the default or a named session, before the first assignment to TotalAnticipo,
 * because the setter reads that rate.
 */
using BrilalinComun;

namespace ObdeBex
{
    public class TmspAnticipo
    {
        private readonly TmspBoCliente FCliente;
        private decimal FImporte;
        private decimal FImpuesto;

        private readonly TmspBoPreferenciasEmpresa FPreferEmpresa;

        #region Properties

        public decimal Importe
        {
            get { return FImporte; }
        }

        public decimal Impuesto
        {
            get { return FImpuesto; }
        }

        public decimal TotalAnticipo
        {
            get { return FImporte + FImpuesto; }
            set
            {
                if (FCliente.CobrarImpuestos)
                {
                    // The total is treated as net plus VAT, so the net is recovered by dividing.
                    // For example, a total of 116 at a rate of 16 gives 116 / 1.16 = 100 as
                    // Importe and 100 * 0.16 = 16 as Impuesto. Each part is rounded on its own
                    // with RoundMin to 0.01.
                    decimal lTotalAD = value/(1 + (FPreferEmpresa.IvaTrasladadoCxc/100));

                    FImporte = TmspNumFuncs.RoundMin(lTotalAD, 0.01m);
                    FImpuesto = TmspNumFuncs.RoundMin(lTotalAD*(FPreferEmpresa.IvaTrasladadoCxc/100), 0.01m);
                }
                else
                {
                    FImporte = value;
                    FImpuesto = 0;
                }
            }
        }
        #endregion    
        public TmspAnticipo(TmspBoCliente ACliente)
        {
            FCliente = ACliente;

            FPreferEmpresa = new TmspBoPreferenciasEmpresa();
            FPreferEmpresa.Recuperar(false);

            // This goes through the setter, which reads FCliente.CobrarImpuestos, so ACliente must
            // not be null.
            TotalAnticipo = 0;
        }

        public TmspAnticipo(TmspBoCliente ACliente, string ASesion)
        {
            FCliente = ACliente;

            FPreferEmpresa = new TmspBoPreferenciasEmpresa(ASesion);
            FPreferEmpresa.Recuperar(false);

            TotalAnticipo = 0;
        }
    }
}
