/// <summary>
/// Fills the profile from a given player; the base OnEnable skips local-player tracking for this
/// type.
/// </summary>
public class OnlineProfileController : ProfileController
{
    public void SetProfile(Player player)
    {
        SetLocalPlayerProfile(player);
    }
}
