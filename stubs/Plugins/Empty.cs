// Stand-in for the unused path-finding and geocoder plug-ins (their namespaces only).
namespace Pathfinding.RVO
{
    internal class RvoPlaceholder { }
}

namespace AlmostEngine.AlmostGeocoder
{
    internal class GeocoderPlaceholder { }
}
