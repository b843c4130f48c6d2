/*
 * Drives the local avatar from the map's location manager. Once the origin is set, it hides the
 * loading panel and registers the online player; each location change moves the avatar.
 */
using GoShared;
using NorviRen.FollowDORLATRA.Networking;
using UnityEngine;

public class GoMapsMoveAvatar : MonoBehaviour
{
    public GOMap goMap;
    public GameObject avatarFigure;
    public AnimationStateEvent OnAnimationStateChanged = new AnimationStateEvent();

    private void Start()
    {
        goMap.locationManager.onOriginSet.AddListener(_ =>
        {
            LoadingScreen.Instance?.ShowLoadingPanel(false);
            // Starting the online player here is what lets CardDB request nearby map items.
            FindObjectOfType<NetworkService>().InitOnlinePlayer();
        });
        goMap.locationManager.onLocationChanged.AddListener(coords =>
        {
            transform.position = coords.convertCoordinateToVector();
            // Both states fire in the same call, so listeners end on Idle.
            OnAnimationStateChanged.Invoke(AnimationState.Walk);
            OnAnimationStateChanged.Invoke(AnimationState.Idle);
        });
    }
}
