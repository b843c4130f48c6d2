/*
 * Server data shapes for players. extraData carries JSON text that ProfileController parses into
 * extraData1 on first use, and RootObject wraps a player together with success and message fields.
 */
using System.Collections.Generic;

public class Player
{
    public int id;
    public string nickname, tipo, pais, extraData;
    public int score, monedas, hidratacion, energia, salud;
    public List<int> inventory;
    public ExtraData1 extraData1;
}

public class ExtraData1
{
    public string imagenPerfil, firstName, lastName, pais, region, ciudad, diocesis, parroquia, numeroTelefono, acercaDeMi, lenguaje;
}

public class RootObject
{
    public bool success;
    public string message, urlPlayStore;
    public Player player;
}
