/*
 * Item that makes a colliding LocalPlayer open a video with its sprite; other colliders are
 * ignored.
 */
using UnityEngine;

public class Video : Item {

    [SerializeField] Sprite _imagenSprite;

    public override void OnCollidedWith(Interactable interactable)
    {
        LocalPlayer p = interactable as LocalPlayer;
        if (p != null)
        {
            p.OpenVideo(_imagenSprite);
        }
    }
}
