/*
 * Server record of a player shown on the map, with its coordinates.
 */
namespace NorviRen.FollowDORLATRA.Networking
{
    public class MapPlayer
    {
        public string id, nickname, tipo;
        public double latitud, longitud;
    }
}
