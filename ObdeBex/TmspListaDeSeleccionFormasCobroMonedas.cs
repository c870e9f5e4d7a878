/*
 * Selection list over FORMAS_COBRO_CC keyed by FORMA_COBRO_CC_ID. The constructor's query lists
 * every row, while the QueryBusqueda override keeps only rows with OCULTO = 'N' and narrows them
 * by currency filters.
 */
using BrilalinComun;
using BrilalinComun.TmspCommon;
using ObdeBex;

namespace ObdeBex
{
    public
        class TmspListaDeSeleccionFormasCobroMonedas: TmspListaDeSeleccion
    {
        public
            TmspListaDeSeleccionFormasCobroMonedas() : base ()
        {
            FQueryBusqueda = "SELECT A.* " +
                " FROM FORMAS_COBRO_CC A ORDER BY NOMBRE";
            FLlavePrimaria = "FORMA_COBRO_CC_ID";
        }

        protected override string
            QueryBusqueda
        {
            get
            {
                string vSentSql =
                    "SELECT A.* FROM FORMAS_COBRO_CC A WHERE ";
                vSentSql = vSentSql + "A.OCULTO = 'N' ";

                // Each filter value is cast to int and ORed in as a MONEDA_ID test; with no
                // filters only the OCULTO test applies. Filters 1 and 3 give "... WHERE A.OCULTO =
                // 'N' AND ( A.MONEDA_ID = 1 OR  A.MONEDA_ID = 3) ORDER BY A.NOMBRE ".
                if (FListaFiltros.Count > 0)
                {
                    vSentSql += "AND (";
                }

                for (int vIndAuxiliar = 0; vIndAuxiliar <
                    FListaFiltros.Count; vIndAuxiliar++)
                {
                    vSentSql = vSentSql + " A.MONEDA_ID = " +
                        ((int)FListaFiltros.Values[vIndAuxiliar]).ToString();
                    if (vIndAuxiliar < FListaFiltros.Count - 1)
                        vSentSql += " OR ";
                }

                if (FListaFiltros.Count > 0)
                {
                    vSentSql += ")";
                }

                return vSentSql + " ORDER BY A.NOMBRE ";
            }
        }
    }
}
