/*
 * Builds text descriptions of order lines and saved orders and appends them to log files. Callers
 * format a message with PartidaToStr or PedidoToStr and pass it to EscribirEnArchivoLog. That
 * method writes into a LogPartidas folder under the application's base directory.
 */
namespace LanraDor
{
	using BrilalinComun;
	using System;
  using System.IO;

  public class TmspPartidaLogger
  {
    public static void EscribirEnArchivoLog(String mensaje, String nombreAgente)
    {
      const String NombreCarpeta = "LogPartidas";
      String lCarpeta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, NombreCarpeta);
      // The file name pattern yyyy_MM_dd-<agent>.txt yields one file per day per agent name. Each
      // message is followed by a separator line and blank lines.
      String lNombreArchivo = lCarpeta + "\\" + DateTime.Now.ToString("yyyy_MM_dd") + "-" + nombreAgente + ".txt";
      String lMensajeEscribir = mensaje + "\n*****************************************************************************\n\n\n";
      // CreateDirectory does nothing if the folder already exists, and AppendAllText creates the
      // file on first use.
      Directory.CreateDirectory(lCarpeta);
      File.AppendAllText(lNombreArchivo, lMensajeEscribir);
    }

    public static String PartidaToStr(String AIdListaPrecios, int AIdArticulo, ImspPartidaVe partida, String cliente, Char accion, int idPedido = 0)
    {
      String lMensajePartida = DateTime.Now.ToString("HH:mm") + " - ";

      // The action codes are C (captured), G (saved, using idPedido), S (article selected, using
      // AIdArticulo) and L (price list selected, using AIdListaPrecios). B means a search. Any
      // other character leaves only the time prefix.
      if (accion == 'C')
        lMensajePartida += "SE CAPTURÓ UNA PARTIDA A UN PEDIDO\n";
      else if (accion == 'G')
        lMensajePartida += "SE GUARDÓ UNA PARTIDA Al PEDIDO " + idPedido.ToString() + "\n";
      else if (accion == 'S')
        lMensajePartida += "SE SELECCIONÓ EL ARTÍCULO " + AIdArticulo.ToString() + "\n";
      else if (accion == 'L')
        lMensajePartida += "SE SELECCIONÓ lA LISTA DE PRECIOS " + AIdListaPrecios + "\n";
      else if (accion == 'B')
        lMensajePartida += "SE BUSCÓ UN ARTÍCULO\n";

      // Line details are added only for a non-null partida, and reading its fields requires
      // partida.Articulo to be non-null.
      if (partida != null)
      {
        lMensajePartida += "Cliente: " + cliente + "\n";
        lMensajePartida += "Id del artículo: " + partida.Articulo.Id.ToString() + "\n";
        lMensajePartida += "Clave de artículo: " + partida.Articulo.Clave + "\n";
        lMensajePartida += "Descuento cliente: " + partida.PctjeDsctoCli.ToString() + "%\n";
        lMensajePartida += "Descuento volumen: " + partida.PctjeDsctoVol.ToString() + "%\n";
        lMensajePartida += "Descuento promoción: " + partida.PctjeDsctoPromo.ToString() + "%\n";
        lMensajePartida += "Unidades: " + partida.Unidades.ToString() + "\n";
        lMensajePartida += "Precio unitario: " + partida.PrecioUnitario.ToString() + "\n";
      }

      return lMensajePartida;
    }

    public static String PedidoToStr(TmspBoPedido pedido, int idPedido)
    {
      // The order text includes its id, seller, warehouse and customer name, so pedido.Cliente
      // must be set.
      String lMensajePedido = DateTime.Now.ToString("HH:mm") + " - SE GUARDÓ UN PEDIDO\n";
      lMensajePedido += "Id del pedido: " + idPedido.ToString() + "\n";
      lMensajePedido += "Id del vendedor: " + pedido.VendedorId.ToString() + "\n";
      lMensajePedido += "Id del almacen: " + pedido.AlmacenId.ToString() + "\n";
      lMensajePedido += "Cliente: " + pedido.Cliente.Nombre + "\n";
      return lMensajePedido;
    }
  }
}
