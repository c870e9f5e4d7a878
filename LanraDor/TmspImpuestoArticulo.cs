/*
 * Pairs a tax object with the sale amount, other tax amounts, total taxes and a ready flag for one
 * article. It also defines a selection list that searches taxes by name.
 */
namespace LanraDor
{
using BrilalinComun;
using System.Text;

  public class TmspImpuestoArticulo
  {
    public decimal CantidadOtrosImpuestos { get; set; }
    public decimal TotalImpuestos { get; set; }
    public decimal CantidadVenta { get; set; }
    public bool Listo { get; set; }
    public TmspBoImpuesto Impuesto { get; set; }

    public TmspImpuestoArticulo()
    {
      // A new instance starts with all amounts at zero, Listo false and no tax attached.
      CantidadVenta = 0;
      CantidadOtrosImpuestos = 0;
      TotalImpuestos = 0;
      Listo = false;
      Impuesto = null;
    }
  }

  /// <summary>
  /// Esta clase implementa el objeto de seleccion para buscar los impuestos.
  /// </summary>
  public class TmspListaDeSeleccionImpuestosTipoImpuesto : TmspListaDeSeleccion
  {
    public TmspListaDeSeleccionImpuestosTipoImpuesto()
		{
      StringBuilder lQuery = new StringBuilder();
      lQuery.AppendLine("SELECT A.IMPUESTO_ID, A.NOMBRE, B.TIPO");
      lQuery.AppendLine("FROM IMPUESTOS A");
      lQuery.AppendLine("LEFT JOIN TIPOS_IMPUESTOS B");
      lQuery.AppendLine("ON (A.TIPO_IMPTO_ID = B.TIPO_IMPTO_ID)");
      // Because the filter is on the LEFT JOIN's right table, taxes with no matching type row are
      // excluded. LIKE without wildcards only matches a type equal to 'I'.
      lQuery.AppendLine("WHERE B.TIPO LIKE 'I'");
      lQuery.AppendLine("ORDER BY A.NOMBRE");
      FQueryBusqueda = lQuery.ToString();
      // IMPUESTO_ID is the column set as the list's key.
      FLlavePrimaria = "IMPUESTO_ID";
		}
  }
}
