/*
 * Describes a tax type: its name, whether it is transferred or withheld, and the ids of the tax
 * types it is levied on. The business object and its TmspPersistorTipoImpuesto share one session,
 * given at construction or looked up by name in the global singleton. Recuperar(int) runs two
 * queries on that session. The first reads name and nature; the second reads the levied ids, which
 * go into the object's list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BrilalinComun.TmspCommon;

namespace BrilalinComun
{
    /// <summary>
    /// Tipo de impuesto (TIPOS_IMPUESTOS): su naturaleza (I trasladado, R retenido) y los
    /// tipos de impuesto que grava (TIPOS_IMPUESTOS_GRAVADOS).
    /// </summary>
    [Serializable]
    public class TmspBoTipoImpuesto : TmspObjetoDeNegocio
    {
        public string Nombre { get; set; }
        public TmspNaturalezaImpuestoType Naturaleza { get; set; }
        public List<int> TiposGravados { get; set; }

        public TmspBoTipoImpuesto(string ANombreSesion) : this(TmspStrgyVarGlobales.GetInstancia().GetSesion(ANombreSesion))
        {
        }

        public TmspBoTipoImpuesto(TmspSesionBD ASesion)
        {
            FDescripcionSingular = "tipo de impuesto";
            FDescripcionPlural = "tipos de impuestos";
            // The list is created once here and afterwards only cleared and refilled, never
            // replaced.
            TiposGravados = new List<int>();
            Persistor = new TmspPersistorTipoImpuesto(this, ASesion);
        }

        /// <summary>
        /// Resets to an empty, transferred tax with no levied types, clearing the existing list in
        /// place.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();
            Nombre = string.Empty;
            Naturaleza = TmspNaturalezaImpuestoType.Impuesto;
            TiposGravados.Clear();
        }
    }

    /// <summary>
    /// Persistor de tipos de impuestos.
    /// </summary>
    public class TmspPersistorTipoImpuesto : TmspPersistor
    {
        private readonly TmspBoTipoImpuesto FBoTipoImpuesto;

        public TmspPersistorTipoImpuesto(TmspBoTipoImpuesto ATipoImpuesto, TmspSesionBD ASesion)
        {
            FBoTipoImpuesto = ATipoImpuesto;
            FSesionBD = ASesion;
        }

        public override void Recuperar(int AId)
        {
            FSesionBD.SetQuery("SELECT NOMBRE, TIPO FROM TIPOS_IMPUESTOS WHERE TIPO_IMPTO_ID = @TIPO_IMPTO_ID");
            FSesionBD.SetQueryParamAsId("TIPO_IMPTO_ID", AId);
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            if (lTabla.Rows.Count == 0)
                throw new TmspException("No existe el tipo de impuesto " + AId + ".", 1, "TmspPersistorTipoImpuesto");
            FBoTipoImpuesto.Nombre = lTabla.Rows[0]["NOMBRE"].ToString();
            // Only "R" maps to tninRetenido; every other TIPO value, "I" included, becomes
            // Impuesto.
            FBoTipoImpuesto.Naturaleza = lTabla.Rows[0]["TIPO"].ToString() == "R" ? TmspNaturalezaImpuestoType.tninRetenido : TmspNaturalezaImpuestoType.Impuesto;
            // The second query replaces the first on the shared session, so the name row has to be
            // read before this point.
            FSesionBD.SetQuery("SELECT TIPO_IMPTO_GRAV_ID FROM TIPOS_IMPUESTOS_GRAVADOS WHERE TIPO_IMPTO_ID = @TIPO_IMPTO_ID");
            FSesionBD.SetQueryParamAsId("TIPO_IMPTO_ID", AId);
            // Clearing first keeps repeated loads from piling up ids from earlier calls.
            FBoTipoImpuesto.TiposGravados.Clear();
            foreach (DataRow lRow in FSesionBD.EjecutarQueryVista().Rows)
                FBoTipoImpuesto.TiposGravados.Add(Convert.ToInt32(lRow[0]));
            FBoTipoImpuesto.EsNuevo = false;
        }
    }
}
