// Stand-in for the device photo-gallery plug-in (the host sets the picked image).
using System;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public static string ImagePath;

    public static void GetImageFromGallery(Action<string> callback) => callback(ImagePath);

    public static Texture2D LoadImageAtPath(string path)
    {
        if (!File.Exists(path))
            return null;
        var t = new Texture2D(2, 2);
        t.LoadImage(File.ReadAllBytes(path));
        return t;
    }
}
