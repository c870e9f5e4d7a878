/*
 * Turns an error description from the sales API into a Spanish message for the user.
 * MapearErrorApi runs a chain of Contains checks, which are ordinal and case-sensitive, and
 * returns the text of the first one that matches. The order of the checks therefore decides the
 * result whenever one description could match more than one check. Checks for line-level errors
 * insert ANumPartida into the message, and document-level checks ignore it. A description that
 * matches nothing is returned unchanged, and a null description makes the first Contains call
 * throw.
 */
using System.Globalization;

namespace LanraDor {
	public static class TmspApiLanraDorMensajes {
		/// <summary>
		///     Redacta el mensaje correspondiente a la descripción del error dada por el API
		/// </summary>
		/// <param name="ADescripcionErrorApi">Descripción del error dada por el API</param>
		/// <param name="ANumPartida">Número de la partida a la que corresponde el error</param>
		/// <returns>Mensaje de error correspondiente a la descripcion dada por el API</returns>
		public static string MapearErrorApi( string ADescripcionErrorApi, int ANumPartida ) {
			//El switch no dejo por que para usar el case de esta forma las cadenas deben de ser constantes
			//NO_DOCUMENTOS_ENPROCESO
			if ( ADescripcionErrorApi.Contains( "Documento en proceso" ) ) {
				return "El Api de Ventas se encontraba generando otro pedido.";
			}

			//FECHA_VALOR
			if ( ADescripcionErrorApi.Contains( "Fecha del pedido incorrecta" ) ) {
				return "El formato de la fecha del pedido está incorrecto.";
			}

			// This text does not contain "Fecha del pedido incorrecta", so a date earlier than the
			// last deletion reaches this branch rather than the format message above.
			if ( ADescripcionErrorApi.Contains( "Fecha del pedido es menor a la fecha de última eliminación" ) ) {
				return "La fecha del pedido está incorrecta. No debe ser anterior a la última eliminación del sistema de Ventas Zennerex.";
			}

			//SERIE_INVALIDA
			if ( ADescripcionErrorApi.Contains( "No se maneja consecutivo de folio sin serie" ) ) {
				// This check and the "Serie de folio inexistente" check below return the same
				// wording, because both report an unregistered folio series.
				return "La serie de los folios de pedidos declarada en el Administrador móvil no está registrada en el sistema de Ventas Zennerex.";
			}

			//FOLIO_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Formato de folio incorrecto" ) ) {
				return "El formato del folio del pedido está incorrecto.";
			}

			if ( ADescripcionErrorApi.Contains( "Serie de folio inexistente" ) ) {
				return "La serie de los folios de pedidos declarada en el Administrador móvil no está registrada en el sistema de Ventas Zennerex.";
			}

			// "Formato de serie de folio incorrecto" does not contain "Formato de folio
			// incorrecto", so each format error keeps its own message even though the wording is
			// similar.
			if ( ADescripcionErrorApi.Contains( "Formato de serie de folio incorrecto" ) ) {
				return "El formato de la serie del folio del pedido está incorrecto.";
			}

			//CLIENTE_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Cliente inexistente" ) ) {
				return "El cliente del pedido no está registrado en la empresa.";
			}

			if ( ADescripcionErrorApi.Contains( "Consignatario inexistente" ) ) {
				return "El consignatario del pedido no está registrado en la empresa.";
			}

			//ALMACEN_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Almacén inexistente" ) ) {
				return "El almacén que maneja el agente no está registrado en la empresa.";
			}

			//MONEDA_INVALIDA
			if ( ADescripcionErrorApi.Contains( "Moneda inexistente" ) ) {
				return "La moneda del pedido no está registrada en la empresa.";
			}

			//DESCUENTO_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Descuento incorrecto" ) ) {
				// Contains is case-sensitive, so "Tipo de descuento incorrecto", with a lowercase
				// d, does not match here and falls through to its own check.
				return "El descuento del pedido está incorrecto.";
			}

			//TIPO_DESCUENTO_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Tipo de descuento incorrecto" ) ) {
				return "El tipo de descuento del pedido está incorrecto.";
			}

			//FECHA_ENTREGA_INVALIDA
			if ( ADescripcionErrorApi.Contains( "Fecha de entrega incorrecta" ) ) {
				return "El formato de la fecha de entrega del pedido está incorrecto.";
			}

			if ( ADescripcionErrorApi.Contains( "Fecha de entrega anterior a la fecha del pedido" ) ) {
				return "La fecha de entrega del pedido está incorrecta. No debe de ser anterior a la fecha del pedido.";
			}

			//VENDEDOR_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Vendedor inexistente" ) ) {
				return "El vendedor que corresponde al agente no está registrado en la empresa.";
			}

			//IMPUESTO_REEMPLAZADO_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Impuesto sustituido debe ser diferente al sustituto" ) ) {
				return "La tasa de impuesto reemplazada del pedido debe ser diferente a la tasa nueva.";
			}

			if ( ADescripcionErrorApi.Contains( "Impuesto sustituido inexistente" ) ) {
				return "La tasa de impuesto reemplazada del pedido no está registrada en la empresa.";
			}

			if ( ADescripcionErrorApi.Contains( "Impuesto sustituido es una retención" ) ) {
				return "La tasa de impuesto reemplazada del pedido no debe ser una retención.";
			}

			//IMPUESTO_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Impuesto sustituto inexistente" ) ) {
				return "La tasa de impuesto del pedido no está registrada en la empresa.";
			}

			if ( ADescripcionErrorApi.Contains( "Impuesto sustituto es una retención" ) ) {
				return "La tasa de impuesto del pedido no debe ser una retención.";
			}

			if ( ADescripcionErrorApi.Contains( "Impuesto sustituido no especificado" ) ) {
				return "La tasa de impuesto reemplazada no ha sido indicada.";
			}

			if ( ADescripcionErrorApi.Contains( "Impuesto sustituto no especificado" ) ) {
				return "La tasa de impuesto nueva no ha sido indicada.";
			}

			if ( ADescripcionErrorApi.Contains( "La orden de compra excede el valor máximo de caracteres permitido" ) ) {
				return "La orden de compra excede el número máximo de caracteres permitido.";
			}

			if ( ADescripcionErrorApi.Contains( "Alguno de los datos foráneos del pedido está siendo modificado por otro usuario" ) ) {
				return "Alguno de los datos foráneos del pedido está siendo modificado por otro usuario.";
			}

			// NO_DOCUMENTOS_ENPROCESO
			if ( ADescripcionErrorApi.Contains( "No hay pedido en proceso" ) ) {
				// "No hay pedido en proceso" does not contain "Documento en proceso", so it is not
				// caught by the first check and reaches this branch.
				return "Se trató de aplicar una partida de un pedido rechazado.";
			}

			//ARTICULO_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Artículo inexistente" ) ) {
				// For example, "Artículo inexistente" with ANumPartida 3 returns "El artículo de
				// la partida 3 no está registrado en la empresa.", with the number formatted in
				// the current culture.
				return "El artículo de la partida " + ANumPartida.ToString( CultureInfo.CurrentCulture ) + " no está registrado en la empresa.";
			}

			//UNIDADES_INVALIDAS
			if ( ADescripcionErrorApi.Contains( "Valor de unidades fuera de rango" ) ) {
				return "Las unidades de la partida " + ANumPartida.ToString( CultureInfo.CurrentCulture ) + " están incorrectas.";
			}

			//PRECIO_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Valor de precio unitario fuera de rango" ) ) {
				return "El precio unitario de la partida " + ANumPartida.ToString( CultureInfo.CurrentCulture ) + " está incorrecto.";
			}

			//DESCUENTO_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Valor de porcentaje de descuento fuera de rango" ) ) {
				return "El descuento de la partida " + ANumPartida.ToString( CultureInfo.CurrentCulture ) + " está incorrecto.";
			}

			if ( ADescripcionErrorApi.Contains( "Unidades fraccionarias en artículo de series" ) ) {
				return "Las unidades de la partida " + ANumPartida.ToString( CultureInfo.CurrentCulture ) + " cuyo artículo maneja series deben ser enteras.";
			}

			if ( ADescripcionErrorApi.Contains( "El descuento excede al máximo autorizado" ) ) {
				return "El descuento de la partida " + ANumPartida.ToString( CultureInfo.CurrentCulture ) + " excede al máximo autorizado.";
			}

			if ( ADescripcionErrorApi.Contains( "El precio es menor al mínimo permitido" ) ) {
				return "El precio de la partida " + ANumPartida.ToString( CultureInfo.CurrentCulture ) + " es menor al mínimo permitido.";
			}

			//NO_PARTIDAS
			if ( ADescripcionErrorApi.Contains( "No se han registrado renglones al pedido" ) ) {
				return "El pedido no tiene partidas.";
			}

			//DESCUENTO_INVALIDO
			if ( ADescripcionErrorApi.Contains( "Descuento extra excede al total del pedido" ) ) {
				// This text begins with "Descuento" but does not contain "Descuento incorrecto",
				// so the earlier discount check lets it through to here.
				return "El descuento extra es mayor que el total de pedido.";
			}

			// When no check matches, the API text itself is shown to the user, so new API errors
			// still reach the user untranslated.
			return ADescripcionErrorApi;
		}
	}
}
