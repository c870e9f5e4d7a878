/*
 * Keeps orders in an in-memory list rather than a database, overriding the base persistor's save
 * and delete for FBoPedido.
 */
using BrilalinComun;
using System.Collections.Generic;
using System.Data.Common;

namespace LanraDor {
   public class TmspPersistorPedidoMemoria : TmspPersistorPedido {
      public List<TmspBoPedido> ListaPersistencia { get; set; }

      public TmspPersistorPedidoMemoria(TmspBoPedido APedido) :
         base(APedido) {
         ListaPersistencia = new List<TmspBoPedido>();
      }

      public override void Guardar() {
         for (var lContador = 0; lContador < ListaPersistencia.Count; lContador++) {
            // Matching is by Fecha alone: an order stored with the same date is replaced in place,
            // otherwise the order is appended.
            if (ListaPersistencia[lContador].Fecha == FBoPedido.Fecha) {
               ListaPersistencia[lContador] = FBoPedido;
               return;
            }
         }

         ListaPersistencia.Add(FBoPedido);
      }

      public override void Eliminar() {
         ListaPersistencia.Remove(FBoPedido);
      }
   }
}
