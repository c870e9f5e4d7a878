/*
 * Supplies the current discount policies by type. It fetches each type through a stored-procedure
 * persistor and copies only the policies with a positive percentage into one list, tagged with the
 * type that was requested. Type "T" gathers volume, client and promotion policies in that order.
 * "V", "C" or "P" fetch a single type, and any other value returns an empty list. Volume policy
 * detail is passed straight through from the persistor.
 */
using System.Collections.Generic;
using DorreRel;

namespace LanraDor
{
    /// <summary>
    /// Colección de políticas vigentes para articulo cliente.
    /// Recupera los datos mediante stored procedures.
    /// </summary>
    public class TmspPoliticasDesctosVigentesSp : TmspPolsDesctosVigentes
    {
        readonly TmspPersistorPoliticasDesctosVigentesSp FPersistorPoliticas;

        public TmspPoliticasDesctosVigentesSp()
        {
            FPersistorPoliticas = new TmspPersistorPoliticasDesctosVigentesSp(this);
        }

        public override List<TmspPoliticaVigDet> ObtenerDetallePoliticaVolumen(int APoliticaId)
        {
            return FPersistorPoliticas.ObtenerPoliticasVigentesVolumenDet(APoliticaId);
        }

        /// <summary>
        /// Each call queries the database again, and the base-class list properties call this on
        /// every read, so nothing is cached.
        /// </summary>
        protected override List<TmspPoliticaVig> ObtenerPoliticasVigentes(string ATipo)
        {
            var lLstPolVig = new List<TmspPoliticaVig>();
            List<TmspPoliticaVig> lLstPolVigTipo;
            if (ATipo == "T" || ATipo == "V")
            {
                lLstPolVigTipo = FPersistorPoliticas.ObtenerPoliticasVigentes("V");
                AgregarListaPoliticas(lLstPolVigTipo, ref lLstPolVig, "V");
            }

            if (ATipo == "T" || ATipo == "C")
            {
                lLstPolVigTipo = FPersistorPoliticas.ObtenerPoliticasVigentes("C");
                AgregarListaPoliticas(lLstPolVigTipo, ref lLstPolVig, "C");
            }

            if (ATipo == "T" || ATipo == "P")
            {
                lLstPolVigTipo = FPersistorPoliticas.ObtenerPoliticasVigentes("P");
                AgregarListaPoliticas(lLstPolVigTipo, ref lLstPolVig, "P");
            }

            return lLstPolVig;
        }

        /// <summary>
        /// Copies are made so that Tipo comes from the requested type. Only Id, Nombre, Tipo,
        /// PctjeDscto and Exclusiva are carried over.
        /// </summary>
        void AgregarListaPoliticas(IEnumerable<TmspPoliticaVig> APoliticasTipo, ref List<TmspPoliticaVig> AListaPoliticas, string ATipo)
        {
            foreach (TmspPoliticaVig lPolitica in APoliticasTipo)
            {
                // Policies with a zero or negative percentage are left out.
                if (lPolitica.PctjeDscto <= 0) continue;
                var lPoliticaLista = new TmspPoliticaVig
                {
                    Id = lPolitica.Id,
                    Nombre = lPolitica.Nombre,
                    Tipo = ATipo,
                    PctjeDscto = lPolitica.PctjeDscto,
                    Exclusiva = lPolitica.Exclusiva
                };
                AListaPoliticas.Add(lPoliticaLista);
            }
        }
    }
}
