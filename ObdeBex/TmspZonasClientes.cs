/*
 * Maps a distributor to a customer zone id. It loads the distributor and moves up to its regional
 * office unless the distributor already is one. It then scans a pipe-delimited catalog file under
 * the application base directory for the row that lists that office id. It returns 0 when no row
 * matches.
 */
using System;
using System.Linq;
using BrilalinComun;
using System.IO;

namespace ObdeBex
{
    public class TmspZonasClientes
    {
        public int RecuperarIdZonaCliente(int ADistribuidorId)
        {
            try
            {
                TmspBoRepresentanteBrilalin
                    LBoDistribuidor = new TmspBoRepresentanteBrilalin { Id = ADistribuidorId };
                new TmspPersRepresentanteBrilalin(LBoDistribuidor).Recuperar();
                int LOficinaRegionalId = 0;
                // The office id is the distributor's own id when its type is regional office;
                // otherwise it is the id of the ancestor of that type.
                if(LBoDistribuidor.Tipo == TmspBoRepresentanteBrilalin.TmspTipoRepresentanteZennerex.OficinaRegional)
                    LOficinaRegionalId = LBoDistribuidor.Id;
                else
                    LOficinaRegionalId = LBoDistribuidor
                        .GetPadreTipo(TmspBoRepresentanteBrilalin.TmspTipoRepresentanteZennerex.OficinaRegional).Id;
                return RecuperarIdZonaClienteDesdeArchivo(LOficinaRegionalId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        
        private int RecuperarIdZonaClienteDesdeArchivo(int AIdOficionaRegional)
        {
            int LZonaClienteId = 0;
            string LArchivo =
                AppDomain.CurrentDomain.BaseDirectory + "Catalogos\\Zonas - Oficinas Regionales.txt";
            using (var LArchivoLeer = File.OpenRead(LArchivo))
            {
                using (var LStreamReader = new StreamReader(LArchivoLeer))
                {
                    while (!LStreamReader.EndOfStream)
                    {
                        var LOficinasRegionalesAgregadas = new string[ ] { };
                        // Field 0 is the zone id and field 1 holds one office id or a
                        // comma-separated list; for example, "3|12,15" matches office 15 and
                        // yields zone 3.
                        var LLinea = LStreamReader.ReadLine().Split('|');
                        if (LLinea[1].Contains(","))
                            LOficinasRegionalesAgregadas = LLinea[1].Split(',');
                        // Header rows are skipped when any field equals exactly "ZONA" or
                        // "OFICINA_REGIONAL", since Contains here compares whole array elements,
                        // not substrings.
                        if (!LLinea.Contains("ZONA") && !LLinea.Contains("OFICINA_REGIONAL"))
                            if (LOficinasRegionalesAgregadas.Count() > 0)
                            {
                                if (LOficinasRegionalesAgregadas.Contains(AIdOficionaRegional.ToString()))
                                {
                                    LZonaClienteId = Convert.ToInt32(LLinea[0]);
                                    break;
                                }
                            }
                            else
                            {
                                // A single-office row needs an exact string match, and the first
                                // matching row wins because of the break.
                                if (LLinea[1] == AIdOficionaRegional.ToString())
                                {
                                    LZonaClienteId = Convert.ToInt32(LLinea[0]);
                                    break;
                                }
                            }
                    }
                }
            }
            return LZonaClienteId;
        }        
    }
}
