/*
 * Represents a currency and answers its exchange rate on a date. TmspPersistorMoneda is attached
 * in the constructor to a named session: "Empresa" by default, or the name of a given
 * TmspSesionBD. It loads name, symbol and local-currency flag by id, and runs GET_TIPO_CAMBIO with
 * the Id held by the business object. Recuperar, or an assigned Id, must therefore come before
 * GetTipoCambio.
 */
using System;
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Moneda (tabla MONEDAS) con sus tipos de cambio (HISTORIA_CAMBIARIA).
    /// </summary>
    [Serializable]
    public class TmspBoMoneda : TmspObjetoDeNegocio
    {
        public string Nombre { get; set; }
        public string Simbolo { get; set; }
        public bool EsMonedaLocal { get; set; }

        public TmspBoMoneda() : this("Empresa")
        {
        }

        public TmspBoMoneda(string ANombreSesion)
        {
            FDescripcionSingular = "moneda";
            FDescripcionPlural = "monedas";
            FGenero = TmspCommon.TmspNaturalezaType.Femenino;
            Persistor = new TmspPersistorMoneda(this, ANombreSesion);
        }

        public TmspBoMoneda(TmspSesionBD ASesion) : this(ASesion.Nombre)
        {
        }

        //Tipo de cambio vigente a la fecha; la moneda local vale 1 y sin tipo de cambio registrado es 0
        public decimal GetTipoCambio(DateTime AFecha)
        {
            // The local currency answers 1 with no query, so converting 100 local units gives 100
            // * 1.
            if (EsMonedaLocal)
                return 1;
            return ((TmspPersistorMoneda)Persistor).GetTipoCambio(AFecha);
        }
    }

    /// <summary>
    /// Persistor de monedas.
    /// </summary>
    public class TmspPersistorMoneda : TmspPersistor
    {
        private readonly TmspBoMoneda FBoMoneda;

        public TmspPersistorMoneda(TmspBoMoneda AMoneda) : this(AMoneda, "Empresa")
        {
        }

        public TmspPersistorMoneda(TmspBoMoneda AMoneda, string ANombreSesion)
        {
            FBoMoneda = AMoneda;
            SetSesion(ANombreSesion);
        }

        public override void Recuperar(int AId)
        {
            // Recuperar also copies AId into the object; later GetTipoCambio calls send that Id as
            // MONEDA_ID.
            FSesionBD.SetQuery("SELECT MONEDA_ID, NOMBRE, SIMBOLO, ES_MONEDA_LOCAL FROM MONEDAS WHERE MONEDA_ID = @MONEDA_ID");
            FSesionBD.SetQueryParamAsId("MONEDA_ID", AId);
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            if (lTabla.Rows.Count == 0)
                throw new TmspException("No existe la moneda " + AId + ".", 1, "TmspPersistorMoneda");
            DataRow lRow = lTabla.Rows[0];
            FBoMoneda.Id = AId;
            FBoMoneda.Nombre = lRow["NOMBRE"].ToString();
            FBoMoneda.Simbolo = lRow["SIMBOLO"].ToString();
            FBoMoneda.EsMonedaLocal = TmspOpcion.OpcStrToBool(lRow["ES_MONEDA_LOCAL"].ToString());
            FBoMoneda.EsNuevo = false;
            FBoMoneda.EsModificado = false;
        }

        public decimal GetTipoCambio(DateTime AFecha)
        {
            FSesionBD.SetQuery("SELECT TIPO_CAMBIO FROM GET_TIPO_CAMBIO(@MONEDA_ID, @FECHA)");
            FSesionBD.SetQueryParamAsId("MONEDA_ID", FBoMoneda.Id);
            // Only the day part is sent, so any time of day asks for the same rate.
            FSesionBD.SetQueryParam("FECHA", AFecha.Date);
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            // No row and a null value both give 0, so a missing rate comes back as 0 instead of an
            // exception.
            return lTabla.Rows.Count == 0 || lTabla.Rows[0][0] == DBNull.Value ? 0 : Convert.ToDecimal(lTabla.Rows[0][0]);
        }
    }
}
