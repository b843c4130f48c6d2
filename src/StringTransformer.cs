using System;
using UnityEngine;

public static class StringTransformer
{
    public static string ScaleTexture(Texture2D texture, int w, int h)
    {
        var scaled = new Texture2D(w, h);
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                scaled.SetPixel(x, y, texture.GetPixel(x * texture.width / w, y * texture.height / h));
            }
        }
        scaled.Apply();
        return Convert.ToBase64String(scaled.EncodeToPNG());
    }

    public static Texture2D StringToTexture(string base64)
    {
        if (string.IsNullOrEmpty(base64))
        {
            return null;
        }
        var texture = new Texture2D(2, 2);
        texture.LoadImage(Convert.FromBase64String(base64));
        return texture;
    }

    public static Sprite TextureToSprite(Texture2D texture)
    {
        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprite.name = texture.name;
        return sprite;
    }
}
