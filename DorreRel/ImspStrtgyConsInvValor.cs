/*
 * Contract for inventory-value query strategies, each with a registry key.
 */
using BrilalinComun;

namespace DorreRel
{
  public interface ImspStrtgyConsInvValor
  {
   string LlaveRegistry
   {
     get;
   }
   void EjecutarConsulta(TmspConsInvValor AConsulta, TmspSesionBD ASesionBD);

  }
}
