/*
 * Two empty marker interfaces and one that receives the NetworkService.
 */
using NorviRen.FollowDORLATRA.Networking;

namespace Networking.Interfaces
{
    public interface IUpdate
    {
    }

    public interface ICleanable
    {
    }

    public interface Injectable
    {
        void Inject(NetworkService ns);
    }
}
