/*
 * Loads an article price from PRECIOS_ARTICULOS into a TmspBoPrecio, either by article plus
 * company price list or by the price row's own Id. It works on the "Empresa" session or on one
 * named by the caller. A row is accepted only when both PRECIO and MONEDA_ID convert to nonzero,
 * and only then is the currency object loaded as well. Each load is one automatic transaction,
 * rolled back and rethrown on ApplicationException.
 */
using System;
using System.Data;
using System.Text;
using BrilalinComun;

namespace LanraDor
{
    public class TmspPersistorPrecio : TmspPersistor
    {
        private readonly TmspBoPrecio FBoPrecio;

        public TmspPersistorPrecio(TmspBoPrecio APrecio)
        {
            // A null price is rejected with TmspException in both constructors, before any session
            // is taken.
            if (APrecio == null)
            {
                throw new TmspException("No se indicó precio.");
            }

            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FBoPrecio = APrecio;
        }

        public TmspPersistorPrecio(TmspBoPrecio APrecio, string ASesion)
        {
            if (APrecio == null)
            {
                throw new TmspException("No se indicó precio.");
            }

            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
            FBoPrecio = APrecio;
        }

        #region TmspPersistor Members

        public override void Recuperar()
        {
            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
                FSesionBD.StartTransaction(this);
                StringBuilder LSb = new StringBuilder();
                LSb.AppendLine("SELECT PRECIO, MONEDA_ID, PRECIO_ARTICULO_ID");
                LSb.AppendLine("FROM PRECIOS_ARTICULOS");
                LSb.AppendLine("WHERE ARTICULO_ID = @ARTICULO_ID AND PRECIO_EMPRESA_ID = @PRECIO_ID ");
                FSesionBD.SetQuery(LSb.ToString());
                // The key is the pair FBoPrecio.PrecioEmpresa.Id and FBoPrecio.Articulo.Id; both
                // must be set before calling.
                FSesionBD.SetQueryParamAsId("PRECIO_ID", FBoPrecio.PrecioEmpresa.Id);
                FSesionBD.SetQueryParamAsId("ARTICULO_ID", FBoPrecio.Articulo.Id);
                DataTable LTabla = FSesionBD.EjecutarQueryVista();

                // The reset happens before the results are inspected, so a missing row or a zero
                // price leaves the object in its initial state rather than holding values from an
                // earlier load.
                FBoPrecio.Inicializar();
               
                if (LTabla != null && LTabla.Rows.Count > 0)
                {
                    // Only the first row is used. For example, PRECIO 0 with MONEDA_ID 3 fails the
                    // test and nothing is copied, while PRECIO 12.50 with MONEDA_ID 3 copies the
                    // amount, the currency, the row Id and then loads currency 3.
                    if (TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["PRECIO"].ToString()) != Decimal.Zero &&
                        TmspOpcion.OpcStrToInt(LTabla.Rows[0]["MONEDA_ID"].ToString()) != 0)
                    {
                        FBoPrecio.Importe = TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["PRECIO"].ToString());
                        FBoPrecio.Moneda.Id = TmspOpcion.OpcStrToInt(LTabla.Rows[0]["MONEDA_ID"].ToString());
                        FBoPrecio.Id = TmspOpcion.OpcStrToInt(LTabla.Rows[0]["PRECIO_ARTICULO_ID"].ToString());
                        // The currency is loaded only after its Id has been set, inside the same
                        // transaction.
                        FBoPrecio.Moneda.Recuperar(false);
                    }
                }

                FSesionBD.CommitTransaction(this);
            }
            catch (ApplicationException)
            {
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }

        public override void Recuperar(int AElementoId)
        {
            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
                FSesionBD.StartTransaction(this);
                StringBuilder LSb = new StringBuilder();
                LSb.AppendLine("SELECT PRECIO, MONEDA_ID");
                LSb.AppendLine("FROM PRECIOS_ARTICULOS");
                LSb.AppendLine("WHERE PRECIO_ARTICULO_ID = @PRECIO_ARTICULO_ID");
                FSesionBD.SetQuery(LSb.ToString());
                // The lookup key is FBoPrecio.Id, so it must be set before calling; AElementoId is
                // not read.
                FSesionBD.SetQueryParamAsId("PRECIO_ARTICULO_ID", FBoPrecio.Id);
                DataTable LTabla = FSesionBD.EjecutarQueryVista();

                // Inicializar is not called on this path: if no valid row is found, the object
                // keeps whatever values it already held.
                if (LTabla != null && LTabla.Rows.Count > 0)
                {
                    if (TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["PRECIO"].ToString()) != Decimal.Zero &&
                        TmspOpcion.OpcStrToInt(LTabla.Rows[0]["MONEDA_ID"].ToString()) != 0)
                    {
                        FBoPrecio.Importe = TmspOpcion.OpcStrToDecimal(LTabla.Rows[0]["PRECIO"].ToString());
                        FBoPrecio.Moneda.Id = TmspOpcion.OpcStrToInt(LTabla.Rows[0]["MONEDA_ID"].ToString());
                        FBoPrecio.Moneda.Recuperar(false);
                    }
                }
                FSesionBD.CommitTransaction(this);
            }
            catch (ApplicationException)
            {
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }
               
        #endregion
    }
}
