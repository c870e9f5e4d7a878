/* Empresa Vacia: sin sucursales ni agentes; sólo el acceso de AGENTE2. */
GRANT USUARIO_ZENNEREX TO AGENTE2;
COMMIT;
