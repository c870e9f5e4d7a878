/*
 * Supplies the FORMAS_COBRO_CC selection list, ordered by name and optionally filtered by currency
 * through the MONEDA filter.
 */
using BrilalinComun;

namespace ObdeBex
{
    public class TmspListaDeSeleccionFormasCobro : TmspListaDeSeleccion
    {
        protected override string QueryBusqueda
        {
            get
            {
                if (FListaFiltros.Count == 0)
                {
                    return "SELECT A.* FROM FORMAS_COBRO_CC A ORDER BY A.NOMBRE ";
                }

                string lSql = "SELECT A.* FROM FORMAS_COBRO_CC A WHERE ";
                for (int i = 0; i < FListaFiltros.Count; i++)
                {
                    switch (FListaFiltros.Keys[i])
                    {
                        case "MONEDA":
                            lSql += " A.MONEDA_ID = " +
                                    ((int)FListaFiltros.Values[i]).ToString() + " AND ";
                            break;
                    }
                }
                // Each filter adds a trailing "AND ", which is four characters, and this cuts it
                // off. For example, MONEDA=2 gives "WHERE  A.MONEDA_ID = 2 " followed by the ORDER
                // BY clause.
                return lSql.Substring(0, lSql.Length - 4) + " ORDER BY A.NOMBRE ";
            }
        }

        public TmspListaDeSeleccionFormasCobro()
        {
            // Sets the base class's default query and the key column used to identify the selected
            // row.
            FQueryBusqueda = "SELECT A.*  FROM FORMAS_COBRO_CC A ORDER BY NOMBRE";
            FLlavePrimaria = "FORMA_COBRO_CC_ID";
        }
    }
}
