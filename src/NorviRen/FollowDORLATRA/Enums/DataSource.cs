/*
 * The global alias Enums names this namespace in every file of the project.
 */
global using Enums = NorviRen.FollowDORLATRA.Enums;
namespace NorviRen.FollowDORLATRA.Enums
{
    public enum DataSource
    {
        SocketIO,
        REST,
        Local,
        Unet,
        Other
    }
}
