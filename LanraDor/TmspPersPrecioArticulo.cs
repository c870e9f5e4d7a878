/*
 * Reads price data for one article through the "Empresa" database session. It returns either the
 * list of company price-list IDs the article has, or a tax-inclusive price computed by a stored
 * procedure. Both public methods need PrecioArticulo set with a nonzero article Id, and they throw
 * before touching the session otherwise. Each lookup runs as its own automatic transaction: start,
 * set query and parameters, execute, read, commit, with rollback and rethrow when an
 * ApplicationException escapes. The general persistor operations all throw, so instances serve
 * only these two lookups.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using BrilalinComun;

namespace LanraDor
{
    public class TmspPersPrecioArticulo : TmspPersistor
    {

        /// <summary>
        /// Source of the article Id for both lookups; it is checked on each call rather than in the
        /// constructor, so it may be replaced between calls.
        /// </summary>
        public TmspPrecioArticulo PrecioArticulo { get; set; }


        /// <summary>
        /// Se asigna un precio de articulo existente para hacer obtenciones rapidas sin tener que asignar la cuenta
        /// </summary>
        /// <param name="APrecioArticulo"></param>
        public TmspPersPrecioArticulo(TmspPrecioArticulo APrecioArticulo)
        {
            // The session is always the one registered under the fixed name "Empresa"; no
            // constructor here lets the caller choose another session.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            PrecioArticulo = APrecioArticulo;
        }

        #region Metodos Púbicos

        /// <summary>
        /// Obtiene una lista con los precios de lista incluidos en la tabla PRECIO_ARTICULO
        /// </summary>
        /// <returns></returns>
        public List<int> GetPreciosEmpresa()
        {
            if (PrecioArticulo == null)
            {
                throw new ApplicationException("El objeto de precio de artículo no ha sido asignado. No es posible recuperarlo.");
            }
            if (PrecioArticulo.Articulo.Id == 0)
            {
                throw new ApplicationException("El objeto de precio de artículo no tiene un ID de artículo asignado. No es posible recuperarlo.");
            }

            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
                FSesionBD.StartTransaction(this);
                
                StringBuilder LSb = new StringBuilder();
                LSb.AppendLine("SELECT A.PRECIO_EMPRESA_ID");
                LSb.AppendLine("FROM PRECIOS_ARTICULOS A");
                LSb.AppendLine("LEFT JOIN PRECIOS_EMPRESA B ");
                LSb.AppendLine("  ON (A.PRECIO_EMPRESA_ID = B.PRECIO_EMPRESA_ID) ");
                // The left join keeps price rows even when no PRECIOS_EMPRESA row matches; the
                // joined table is used only to order the IDs by B.POSICION.
                LSb.AppendLine("WHERE ARTICULO_ID = @ARTICULO_ID");
                LSb.AppendLine("ORDER BY B.POSICION ");
                FSesionBD.SetQuery(LSb.ToString());
                FSesionBD.SetQueryParamAsId("ARTICULO_ID", PrecioArticulo.Articulo.Id);
                DbDataReader LReader = FSesionBD.EjecutarQuery();
                List<int> LList = new List<int>();
               
                while (LReader.Read())
                {
                    // Values that convert to 0 are dropped, so the list holds only nonzero IDs; an
                    // article with no price rows yields an empty list, not null.
                    int LId = TmspOpcion.OpcStrToInt(LReader["PRECIO_EMPRESA_ID"].ToString());
                    if (LId != 0)
                    {
                        LList.Add(LId);
                    }                   
                }
                // The reader is closed before the commit so the transaction is not ended while the
                // result set is still open.
                LReader.Close();
                FSesionBD.CommitTransaction(this);

                return LList;
            }
            catch (ApplicationException)
            {
                FSesionBD.RollbackTransaction(this);
                throw;
            }            
        }

        public decimal GetPrecioConImpuestos(decimal APrecio, DateTime AFecha)
        {
            if (PrecioArticulo == null)
            {
                throw new ApplicationException("El objeto de precio de artículo no ha sido asignado. No es posible recuperarlo.");
            }
            if (PrecioArticulo.Articulo.Id == 0)
            {
                throw new ApplicationException("El objeto de precio de artículo no tiene un ID de artículo asignado. No es posible recuperarlo.");
            }

            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
                FSesionBD.StartTransaction(this);

                StringBuilder LSb = new StringBuilder();
                LSb.AppendLine("EXECUTE PROCEDURE PRECIO_CON_IMPTO (@ARTICULO_ID, @PRECIO_BASE, 'S', 'P', 'N', @SUCURSAL_ID) ");

                FSesionBD.SetQuery(LSb.ToString());
                FSesionBD.SetQueryParamAsId("ARTICULO_ID", PrecioArticulo.Articulo.Id);
                // APrecio is the base amount the procedure works from; the branch Id comes from
                // the global SucursalId, not from PrecioArticulo.
                FSesionBD.SetQueryParam("PRECIO_BASE", APrecio);
                FSesionBD.SetQueryParam("FECHA", AFecha);
                FSesionBD.SetQueryParam("SUCURSAL_ID", TmspStrgyVarGlobales.GetInstancia().SucursalId);
                // Registers PRECIO as a return parameter before execution, so the same name can be
                // read back with GetQueryParamReturn afterward.
                FSesionBD.SetQueryParamReturn("PRECIO");
                FSesionBD.EjecutarQueryProcedure();

                // The returned value is converted through its string form with OpcStrToDecimal
                // before the commit.
                decimal LPrecioConImpuestos = TmspOpcion.OpcStrToDecimal(FSesionBD.GetQueryParamReturn("PRECIO").ToString());

                FSesionBD.CommitTransaction(this);

                return LPrecioConImpuestos;
            }
            catch (ApplicationException)
            {
                FSesionBD.RollbackTransaction(this);
                throw;
            }            
        }

        #endregion

        #region Metodos no implementados

        /// <summary>
        /// Every general persistor operation throws, so callers must use GetPreciosEmpresa or
        /// GetPrecioConImpuestos instead.
        /// </summary>
        public override void Recuperar()
        {
            throw new ApplicationException("La recuperación general no está implementada para este persistor.");
        }

        public override void Recuperar(int AElementoId)
        {
            throw new ApplicationException("La recuperación con ID no está implementada para este persistor.");
        }

        public override void Guardar()
        {
            throw new ApplicationException("El guardado no está implementado para este  persistor.");
        }

        public override void Eliminar()
        {
            throw new ApplicationException("La eliminación no está implementada para este persistor.");

        }

        #endregion
    }
}
