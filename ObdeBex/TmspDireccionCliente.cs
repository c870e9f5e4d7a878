/*
 * Holds one customer address as separately settable parts plus contact data, and builds two
 * display strings from those parts on every read. Neither getter stores its result, so changing a
 * part changes the next value read. The constructor leaves every string part null. Both getters
 * treat null as absent and drop the separator that would go with it, while an empty string is not
 * null and keeps its separators.
 */
using System;
using System.Collections.Generic;
using ApiBrilalinDotNetExt;
using BrilalinComun;
using BrilalinComun.TmspCommon;
using ObdeBex;


namespace ObdeBex
{
    public class
        TmspDireccionCliente
    {
        public String
            NombreCalle { get; set; }
        public String
            NoExterior { get; set; }
        public String
            NoInterior { get; set; }
        public String
            Colonia { get; set; }
        public String
            Poblacion { get; set; }
        public String
            Municipio { get; set; }
        public Int32
            MunicipioId { get; set; }
        public String
            Estado { get; set; }
        public Int32
            EstadoId { get; set; }
        public String
            Pais { get; set; }
        public Int32
            PaisId { get; set; }
        public String
            Referencia { get; set; }
        public String
            CodigoPostal { get; set; }
        /// <summary>
        /// Multi-line form without postal code: the colony starts a new line, or the town does when
        /// the colony is null. Example: street Juarez, exterior 10, interior B, colony Centro, town
        /// Silao, state Gto, with municipality and country null, gives "Juarez 10-B ", a newline,
        /// then "Centro, Silao Gto". The space after the street is always added.
        /// </summary>
        public String
            DireccionRentas
        {
            get
            {
                return this.NombreCalle + " " + this.NoExterior + 
                ((this.NoExterior != null) && (this.NoInterior != null) ? "-" : "") + 
                this.NoInterior + 
                ((this.NoExterior != null) || (this.NoInterior != null) ? " " : "") + 
                (this.Colonia != null ? Environment.NewLine : "") + 
                this.Colonia +
                ((this.NombreCalle != null) && (this.Colonia != null) && (this.Poblacion != null) ? ", " : "") +
                ((this.Colonia == null) && (this.Poblacion != null) ? Environment.NewLine : "") + 
                this.Poblacion +
                ((this.Poblacion != null) && (this.Municipio != null) ? " " : "") + 
                this.Municipio + 
                (this.Estado != null ? " " : "") + 
                this.Estado + 
                (this.Pais != null ? " " : "") +
                this.Pais;
            }
        }

        /// <summary>
        /// Single-line form that never inserts a newline and appends the postal code. The same
        /// example with postal code 37000 gives "Juarez 10-B Centro, Silao Gto 37000". The comma
        /// after the colony appears only when the street and either the town or the municipality
        /// are set.
        /// </summary>
        public String
            Direccion
        {
            get
            {
                return this.NombreCalle + " " + this.NoExterior + 
                ((this.NoExterior != null) && (this.NoInterior != null) ? "-" : "") + 
                this.NoInterior + 
                ((this.NoExterior != null) || (this.NoInterior != null) ? " " : "") + 
                this.Colonia +
                ((this.NombreCalle != null) && ((this.Poblacion != null) || (this.Municipio != null)) ? ", " : "") +
                this.Poblacion +
                ((this.Poblacion != null) && (this.Municipio != null) ? " " : "") + 
                this.Municipio + 
                (this.Estado != null ? " " : "") + 
                this.Estado + 
                (this.Pais != null ? " " : "") +
                this.Pais +
                (this.CodigoPostal != null ? " " : "") +
                this.CodigoPostal;
            }
        }
        public Int32
            DirCliId { get; set; }
        public String
            RFCCurp { get; set; }
        public String
            Telefono { get; set; }
        public bool
            EsDireccionPrincipal { get; set; }
        public String
            NombreConsignatario { get; set; }
        public List<string>
            Email { get; set; }
        public bool
            Modificado { get; set; }

        /// <summary>
        /// Email starts as an empty list so addresses can be added without a null check; the ids
        /// start at 0 and both flags at false.
        /// </summary>
        public TmspDireccionCliente()
        {
            Email = new List<string>();
            MunicipioId = 0;
            PaisId = 0;
            DirCliId = 0;
            EsDireccionPrincipal = false;
            Modificado = false;
        }
    } // class TmspDireccionCliente
} // namespace ObdeBex
