/*
 * Checks a sales document before it is saved as an invoice. At the first rule that fails it throws
 * TmspExceptionReglaNegocio with a numeric code and a field name. The two ValidarDatos overloads
 * run the same checks in the same order. They differ only in which session the credit check uses:
 * the one-argument form uses the session stored by the constructor, and the two-argument form uses
 * the session passed in. The credit check runs right after the client check, so its code 11 can be
 * raised before the tax, currency, exchange-rate, line and amount checks are reached.
 */
using System;
using System.Globalization;
using System.Text;
using BrilalinComun;
using ObdeBex;

namespace LanraDor
{
    internal class TmspStrgyValidacionesFactura : ImspStrgyDoctoValidaciones
    {
        /// <summary>
        /// Session given to the constructor. The one-argument credit check reads its Nombre to load
        /// company preferences, and both credit checks assign it to the
        /// TmspClienteSaldoPorAcreditar they create.
        /// </summary>
        private TmspSesionBD FSesionBD;

        public TmspSesionBD SesionBD
        {
            get { return FSesionBD; }
            set { FSesionBD = value; }
        }

        /// <summary>
        /// Constructor de la clase.
        /// </summary>
        public TmspStrgyValidacionesFactura(TmspSesionBD ASesionBD)
        {
            FSesionBD = ASesionBD;
        }

        /// <summary>
        /// Valida datos.
        /// </summary>
        public void ValidarDatos(TmspBoDoctoVe ADoctoVe)
        {
            // Codes 0 to 10 follow the order of the checks below, and only the first failure is
            // reported.
            if (string.IsNullOrEmpty(ADoctoVe.Fecha.ToString(CultureInfo.CurrentCulture)))
            {
                throw new TmspExceptionReglaNegocio(0, "Factura.Fecha");
            }
            if (ADoctoVe.Cliente.Id == 0)
            {
                throw new TmspExceptionReglaNegocio(1, "Factura.Cliente");
            }
            // Runs before the Moneda, TipoCambio, ListaPartidas and ImporteNeto checks, so it
            // works with the document's currency and totals before those are validated. It uses
            // the stored session.
            ValidarLimiteCredito(ADoctoVe);
            // Tax substitution is optional, and the block is skipped when both ids are 0. Once
            // either id is set, both must be set, both must have naturaleza tpntnImpuesto, and
            // they must differ. For example, Sustituido 5 with Sustituto 0 fails with code 3, and
            // 5 with 5 fails with code 6.
            if (ADoctoVe.ImpuestoSustituido.Id != 0 || ADoctoVe.ImpuestoSustituto.Id != 0)
            {
                if (ADoctoVe.ImpuestoSustituido.Id == 0)
                {
                    throw new TmspExceptionReglaNegocio(2, "Factura.ImpuestoSustituido");
                }
                if (ADoctoVe.ImpuestoSustituto.Id == 0)
                {
                    throw new TmspExceptionReglaNegocio(3, "Factura.ImpuestoSustituto");
                }
                if (ADoctoVe.ImpuestoSustituido.TipoImpuesto.Naturaleza != TmspCommon.TmspNaturalezaImpuestoType.tpntnImpuesto)
                {
                    throw new TmspExceptionReglaNegocio(4, "Factura.ImpuestoSustituido");
                }
                if (ADoctoVe.ImpuestoSustituto.TipoImpuesto.Naturaleza != TmspCommon.TmspNaturalezaImpuestoType.tpntnImpuesto)
                {
                    throw new TmspExceptionReglaNegocio(5, "Factura.ImpuestoSustituto");
                }
                if (ADoctoVe.ImpuestoSustituto.Id == ADoctoVe.ImpuestoSustituido.Id)
                {
                    throw new TmspExceptionReglaNegocio(6, "Factura.ImpuestoSustituido");
                }
            }
            if (ADoctoVe.Moneda.Id == 0)
            {
                throw new TmspExceptionReglaNegocio(7, "Factura.Moneda");
            }
            // Only exactly zero is rejected; a negative rate passes this check.
            if (ADoctoVe.TipoCambio == 0)
            {
                throw new TmspExceptionReglaNegocio(8, "Factura.TipoCambio");
            }
            if (ADoctoVe.ListaPartidas.Count == 0)
            {
                throw new TmspExceptionReglaNegocio(9, "Factura.ListaPartidas");
            }
            // Zero is allowed; only a negative net amount fails, with code 10.
            if (ADoctoVe.ImporteNeto < 0)
            {
                throw new TmspExceptionReglaNegocio(10, "Factura.ImporteNeto");
            }
        }

        /// <summary>
        /// Valida datos.
        /// </summary>
        public void ValidarDatos(TmspBoDoctoVe ADoctoVe, TmspSesionBD ASesion)
        {
            if (string.IsNullOrEmpty(ADoctoVe.Fecha.ToString(CultureInfo.CurrentCulture)))
            {
                throw new TmspExceptionReglaNegocio(0, "Factura.Fecha");
            }
            if (ADoctoVe.Cliente.Id == 0)
            {
                throw new TmspExceptionReglaNegocio(1, "Factura.Cliente");
            }
            // Same checks as the one-argument overload, except that the credit check builds its
            // preferences and balance query from ASesion.
            ValidarLimiteCredito(ADoctoVe, ASesion);
            if (ADoctoVe.ImpuestoSustituido.Id != 0 || ADoctoVe.ImpuestoSustituto.Id != 0)
            {
                if (ADoctoVe.ImpuestoSustituido.Id == 0)
                {
                    throw new TmspExceptionReglaNegocio(2, "Factura.ImpuestoSustituido");
                }
                if (ADoctoVe.ImpuestoSustituto.Id == 0)
                {
                    throw new TmspExceptionReglaNegocio(3, "Factura.ImpuestoSustituto");
                }
                if (ADoctoVe.ImpuestoSustituido.TipoImpuesto.Naturaleza != TmspCommon.TmspNaturalezaImpuestoType.tpntnImpuesto)
                {
                    throw new TmspExceptionReglaNegocio(4, "Factura.ImpuestoSustituido");
                }
                if (ADoctoVe.ImpuestoSustituto.TipoImpuesto.Naturaleza != TmspCommon.TmspNaturalezaImpuestoType.tpntnImpuesto)
                {
                    throw new TmspExceptionReglaNegocio(5, "Factura.ImpuestoSustituto");
                }
                if (ADoctoVe.ImpuestoSustituto.Id == ADoctoVe.ImpuestoSustituido.Id)
                {
                    throw new TmspExceptionReglaNegocio(6, "Factura.ImpuestoSustituido");
                }
            }
            if (ADoctoVe.Moneda.Id == 0)
            {
                throw new TmspExceptionReglaNegocio(7, "Factura.Moneda");
            }
            if (ADoctoVe.TipoCambio == 0)
            {
                throw new TmspExceptionReglaNegocio(8, "Factura.TipoCambio");
            }
            if (ADoctoVe.ListaPartidas.Count == 0)
            {
                throw new TmspExceptionReglaNegocio(9, "Factura.ListaPartidas");
            }
            if (ADoctoVe.ImporteNeto < 0)
            {
                throw new TmspExceptionReglaNegocio(10, "Factura.ImporteNeto");
            }
        }

        /// <summary>
        /// Valida limite de credito.
        /// </summary>
        private void ValidarLimiteCredito(TmspBoDoctoVe ADoctoVe)
        {
            // Preferences are loaded explicitly: the persistor is pointed at the stored session's
            // name and then Recuperar(false) is called, so SesionBD must be set before this runs.
            TmspBoPreferenciasEmpresa pre = new TmspBoPreferenciasEmpresa();
            ((TmspPersistorPreferenciasEmpresa)pre.Persistor).SetSesion(SesionBD.Nombre);
            pre.Recuperar(false);

            // The credit check is skipped entirely when the preference is off or the client's
            // limit is 0 or less.
            if (pre.VerificarLimiteCredito && ADoctoVe.Cliente.LimiteCredito > 0)
            {
                decimal saldo = ADoctoVe.Cliente.ResumenDeActividades.ClienteSaldo;
                // The Monto this query returns after ObtenerDatos is subtracted from the client's
                // balance before the new sale is added.
                TmspClienteSaldoPorAcreditar crpCliSal = new TmspClienteSaldoPorAcreditar()
                {
                    ClienteId = ADoctoVe.Cliente.Id,
                    SesionBD = FSesionBD,
                };
                crpCliSal.ObtenerDatos();
                decimal monto = crpCliSal.Monto;
                // Sale amount is net plus taxes minus retentions, in the document's currency.
                decimal vta = ADoctoVe.ImporteNeto + ADoctoVe.TotalImpuestos - ADoctoVe.TotalRetenciones;
                if (ADoctoVe.Moneda.Id != ADoctoVe.Cliente.Moneda.Id)
                {
                    // Converted to the client's currency at today's date, not the document date,
                    // so balance, sale and limit are compared in one currency.
                    vta = TmspConversionCantidadMoneda.ConvierteImporte(vta, ADoctoVe.Moneda, DateTime.Now.Date,
                        ADoctoVe.Cliente.Moneda);
                }
                // Example: balance 10,000, Monto 2,000, sale 3,000 and limit 10,000 give 8,000 +
                // 3,000 - 10,000 = 1,000, which is above 0 and throws. A result of exactly 0
                // passes.
                var excede = (saldo - monto) + vta - ADoctoVe.Cliente.LimiteCredito;
                if (excede > 0)
                {
                    StringBuilder msg = new StringBuilder();
                    msg.AppendLine("El cliente tiene su límite de crédito excedido.");
                    // Amounts use the current culture's currency format.
                    msg.AppendLine("   Saldo: " + saldo.ToString("C"));
                    msg.AppendLine("   Venta: " + vta.ToString("C"));
                    msg.AppendLine("   Crédito: " + ADoctoVe.Cliente.LimiteCredito.ToString("C"));
                    msg.AppendLine("   Excede: " + excede.ToString("C"));
                    throw new TmspExceptionReglaNegocio(msg.ToString(), 11, "Factura.LimiteCredito");
                }
            }
        }

        /// <summary>
        /// Valida limite de credito.
        /// </summary>
        private void ValidarLimiteCredito(TmspBoDoctoVe ADoctoVe, TmspSesionBD ASesion)
        {
            // Preferences come from the constructor that takes the session; no separate Recuperar
            // call is made here.
            TmspBoPreferenciasEmpresa pre = new TmspBoPreferenciasEmpresa(ASesion);
            if (pre.VerificarLimiteCredito && ADoctoVe.Cliente.LimiteCredito > 0)
            {
                decimal saldo = ADoctoVe.Cliente.ResumenDeActividades.ClienteSaldo;
                // The object initializer sets SesionBD from the stored field after the constructor
                // has received ASesion.
                TmspClienteSaldoPorAcreditar crpCliSal = new TmspClienteSaldoPorAcreditar(ASesion)
                {
                    ClienteId = ADoctoVe.Cliente.Id,
                    SesionBD = FSesionBD,
                };
                crpCliSal.ObtenerDatos();
                decimal monto = crpCliSal.Monto;
                decimal vta = ADoctoVe.ImporteNeto + ADoctoVe.TotalImpuestos - ADoctoVe.TotalRetenciones;
                if (ADoctoVe.Moneda.Id != ADoctoVe.Cliente.Moneda.Id)
                {
                    vta = TmspConversionCantidadMoneda.ConvierteImporte(vta, ADoctoVe.Moneda, DateTime.Now.Date,
                        ADoctoVe.Cliente.Moneda);
                }
                // Same formula as the other overload, (balance - Monto) + sale - limit, thrown as
                // code 11 when above 0.
                var excede = (saldo - monto) + vta - ADoctoVe.Cliente.LimiteCredito;
                if (excede > 0)
                {
                    StringBuilder msg = new StringBuilder();
                    msg.AppendLine("El cliente tiene su límite de crédito excedido.");
                    msg.AppendLine("   Saldo: " + saldo.ToString("C"));
                    msg.AppendLine("   Venta: " + vta.ToString("C"));
                    msg.AppendLine("   Crédito: " + ADoctoVe.Cliente.LimiteCredito.ToString("C"));
                    msg.AppendLine("   Excede: " + excede.ToString("C"));
                    throw new TmspExceptionReglaNegocio(msg.ToString(), 11, "Factura.LimiteCredito");
                }
            }
        }

        /// <summary>
        /// Valida eliminacion.
        /// </summary>
        public void ValidarEliminacion(TmspBoDoctoVe ADoctoVe)
        {
        }
    }
}
