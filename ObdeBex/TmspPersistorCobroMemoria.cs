/*
 * Keeps charges in an in-memory list instead of a database, keyed by date. Guardar replaces the
 * first entry with the same Fecha as the bound charge or appends it, and Eliminar removes it.
 */
namespace ObdeBex
{
    using System;
    using System.Collections.Generic;

	public class TmspPersistorCobroMemoria : TmspPersistorCobro
	{

		public List<TmspBoCobro> ListaPersistencia { get; set; }

		public TmspPersistorCobroMemoria(TmspBoCobro ACobro)
			: base(ACobro)
		{

			ListaPersistencia = new List<TmspBoCobro>();
		}

		public override void Guardar()
		{

			Int32 vCont;

			for (vCont = 0; (vCont <= (ListaPersistencia.Count - 1)); vCont++)
			{

				if (ListaPersistencia[vCont].Fecha == this.FBoCobro.Fecha)
				{

					ListaPersistencia[vCont] = this.FBoCobro;
					return;

				}
			}

			ListaPersistencia.Add(this.FBoCobro);

		}


		public override void Eliminar()
		{

			ListaPersistencia.Remove(this.FBoCobro);

		}
	}
}
