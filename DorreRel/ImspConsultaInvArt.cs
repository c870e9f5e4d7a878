/*
 * Describes an inventory query by its type, an article identifier, and whether value or units are
 * wanted.
 */
namespace DorreRel
{
 public interface ImspConsultaInvArt
 {

   TmspTiposComunesInventarios.TmspTipoConsultaInventarios TipoConsulta
   {
     set;
     get;
   }

   int ArticuloId
   {
     get;
     set;
   }

   TmspTiposComunesInventarios.TmspTipoDatosConsulta TipoDatosConsulta
   {
     get;
     set;
    }

 }
}
