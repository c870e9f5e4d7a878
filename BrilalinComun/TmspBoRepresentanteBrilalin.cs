/*
 * Models a member of the distribution network, either a distributor or a regional office, with the
 * id of the representative it depends on. It is not a TmspObjetoDeNegocio. Each load builds a
 * TmspPersRepresentanteBrilalin on the "Config" session, which reads one REPRESENTANTES row by Id.
 * GetPadreTipo uses that persistor repeatedly to climb from parent to parent.
 */
using System;
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Representante de la red de distribución (tabla REPRESENTANTES de Config): distribuidor u
    /// oficina regional, con el representante del que depende.
    /// </summary>
    public class TmspBoRepresentanteBrilalin
    {
        public enum TmspTipoRepresentanteZennerex
        {
            Distribuidor,
            OficinaRegional
        }

        public int Id { get; set; }
        public string Nombre { get; set; }
        public TmspTipoRepresentanteZennerex Tipo { get; set; }
        public int PadreId { get; set; }

        //Primer representante del tipo dado hacia arriba en la red
        public TmspBoRepresentanteBrilalin GetPadreTipo(TmspTipoRepresentanteZennerex ATipo)
        {
            // The starting representative's own type is never compared; the walk starts at its
            // parent. For example, 7 has parent 3 (Distribuidor), 3 has parent 1, and 1 is an
            // OficinaRegional with parent 0. Asking 7 for OficinaRegional loads 3, then 1, and
            // returns 1.
            TmspBoRepresentanteBrilalin lPadre = this;
            // A PadreId of 0 marks the top of the network; reaching it without a match falls
            // through to the eErrorRegNoExiste exception.
            while (lPadre.PadreId != 0)
            {
                // Each step loads a new object from the database, so the depth of the chain sets
                // the number of queries.
                lPadre = new TmspBoRepresentanteBrilalin { Id = lPadre.PadreId };
                new TmspPersRepresentanteBrilalin(lPadre).Recuperar();
                if (lPadre.Tipo == ATipo)
                    return lPadre;
            }
            throw new TmspException("El representante " + Id + " no depende de un representante del tipo indicado.",
                (int)ECodigoErrorModulo.eErrorRegNoExiste, "TmspBoRepresentanteBrilalin");
        }
    }

    public class TmspPersRepresentanteBrilalin : TmspPersistor
    {
        private readonly TmspBoRepresentanteBrilalin FRepresentante;

        public TmspPersRepresentanteBrilalin(TmspBoRepresentanteBrilalin ARepresentante)
        {
            FRepresentante = ARepresentante;
            SetSesion("Config");
        }

        public override void Recuperar()
        {
            FSesionBD.SetQuery("SELECT NOMBRE, TIPO, PADRE_ID FROM REPRESENTANTES WHERE REPRESENTANTE_ID = @REPRESENTANTE_ID");
            FSesionBD.SetQueryParamAsId("REPRESENTANTE_ID", FRepresentante.Id);
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            if (lTabla.Rows.Count == 0)
                throw new TmspException("El representante " + FRepresentante.Id + " no está registrado.",
                    (int)ECodigoErrorModulo.eErrorRegNoExiste, "TmspPersRepresentanteBrilalin");
            FRepresentante.Nombre = lTabla.Rows[0]["NOMBRE"].ToString();
            // Only "O" means regional office; any other value, an empty one included, becomes
            // Distribuidor.
            FRepresentante.Tipo = lTabla.Rows[0]["TIPO"].ToString() == "O"
                ? TmspBoRepresentanteBrilalin.TmspTipoRepresentanteZennerex.OficinaRegional
                : TmspBoRepresentanteBrilalin.TmspTipoRepresentanteZennerex.Distribuidor;
            FRepresentante.PadreId = TmspOpcion.OpcStrToInt(lTabla.Rows[0]["PADRE_ID"].ToString());
        }
    }
}
