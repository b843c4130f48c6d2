/*
 * A remote player's avatar: location updates move it and signal Walk, and a click reports its
 * child HumanPlayer through a static event shared by all avatars.
 */
using System;
using GoShared;
using UnityEngine;

public class OnlineAvatar : MonoBehaviour
{
    public static Action<HumanPlayer> OnClicked;
    public GameObject avatarFigure;
    public AnimationStateEvent OnAnimationStateChanged = new AnimationStateEvent();

    public void OnLocationChanged(Coordinates coords)
    {
        transform.position = coords.convertCoordinateToVector();
        OnAnimationStateChanged.Invoke(AnimationState.Walk);
    }

    private void OnMouseDown()
    {
        // Passes null when no HumanPlayer is found under it.
        OnClicked?.Invoke(GetComponentInChildren<HumanPlayer>());
    }
}
