/*
 * Contract for a yearly inventory-value strategy, with settable totals and breakdown tables, a
 * registry key, and a query method taking a database session.
 */
using System;
using System.Data;
using BrilalinComun;

namespace DorreRel
{
  public interface ImspStrtgyConsInvValorAnio
  {
    DataTable TblTotales
    {
      get;
      set;
    }

    DataTable TblDesglose
    {
      get;
      set;
    }

    String LlaveRegistry
    {
      get;
    }

    void EjecutarConsulta(TmspConsInvValorAnio AConsulta, TmspSesionBD ASesionBD);

  }

}
