/*
 * Picks an image from the gallery and shows it as the profile picture of the MenuUI on the same
 * object.
 */
using UnityEngine;

public class PickerControllerV2 : MonoBehaviour
{
    public bool isImagePick;
    public Texture2D texture;

    public void PickImage()
    {
        NativeGallery.GetImageFromGallery(path =>
        {
            var picked = path == null ? null : NativeGallery.LoadImageAtPath(path);
            // A cancelled pick or a failed load leaves the previous texture and the flag
            // unchanged.
            if (picked == null)
            {
                return;
            }
            texture = picked;
            // The texture is named after the file without its extension, so a picked photo.jpg
            // gives the name photo.
            texture.name = System.IO.Path.GetFileNameWithoutExtension(path);
            isImagePick = true;
            GetComponent<MenuUI>().profileImg.sprite = StringTransformer.TextureToSprite(texture);
        });
    }
}
