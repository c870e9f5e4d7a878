/*
 * Selection list over SAT_FORMA_PAGO keyed by CLAVE, whose search query can narrow rows by up to
 * two string filters.
 */
using System;
using BrilalinComun;
using BrilalinComun.TmspCommon;
using ObdeBex;

namespace ObdeBex
{
    public
        class TmspListaDeSeleccionFormasCobroSAT : TmspListaDeSeleccion
    {
        public
            TmspListaDeSeleccionFormasCobroSAT() : base ()
        {
            FQueryBusqueda = "SELECT A.* FROM SAT_FORMA_PAGO A ORDER BY A.CLAVE";
            FLlavePrimaria = "CLAVE";
        }

        protected override string
            QueryBusqueda
        {
            get
            {
                string vSentSql =
                    "SELECT A.* FROM SAT_FORMA_PAGO A ";

                // The first filter value is matched against BANCARIZADO and the second, if
                // present, is ORed in as a CLAVE match; any further values are ignored. Each value
                // is cast to string, null becomes empty, and single quotes are doubled before the
                // value goes into the literal.
                if (FListaFiltros.Values.Count > 0)
                {
                    vSentSql = vSentSql + " WHERE A.BANCARIZADO = '" + (((string)FListaFiltros.Values[0]) ?? "").Replace("'", "''") + "'";

                    if (FListaFiltros.Values.Count > 1)
                    {
                        vSentSql = vSentSql + " OR  A.CLAVE = '" + (((string)FListaFiltros.Values[1]) ?? "").Replace("'", "''") + "'";
                    }
                }

                return vSentSql + " ORDER BY A.CLAVE ";
            }
        }
    }
}
