// Stand-in for Unity's assets, plain components, attributes and math (engine stub).
using System;
using BigGustave;

namespace UnityEngine;

public class Texture : Object
{
    public int width, height;
}

public class Texture2D : Texture
{
    Color[] _pixels;

    public Texture2D(int width, int height) => Init(width, height);

    void Init(int w, int h) => (width, height, _pixels) = (w, h, new Color[w * h]);

    // Rows are stored bottom-up, as in Unity.
    int PixelIndex(int x, int y) => Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);

    public Color GetPixel(int x, int y) => _pixels[PixelIndex(x, y)];
    public void SetPixel(int x, int y, Color color) => _pixels[PixelIndex(x, y)] = color;
    public Color[] GetPixels() => (Color[])_pixels.Clone();
    public void SetPixels(Color[] colors) => _pixels = (Color[])colors.Clone();
    /// <summary>
    /// Does nothing, because pixels live only in this array; Unity's Apply uploads the changes to
    /// the GPU.
    /// </summary>
    public void Apply() { }

    public bool LoadImage(byte[] data)
    {
        try
        {
            // Only PNG data can be read here; Unity's LoadImage also accepts JPG.
            var png = Png.Open(data);
            Init(png.Width, png.Height);
            for (int i = 0; i < _pixels.Length; i++)
            {
                var pixel = png.GetPixel(i % width, height - 1 - i / width);
                _pixels[i] = new Color(pixel.R / 255f, pixel.G / 255f, pixel.B / 255f, pixel.A / 255f);
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public byte[] EncodeToPNG()
    {
        var builder = PngBuilder.Create(width, height, true);
        for (int i = 0; i < _pixels.Length; i++)
        {
            var color = _pixels[i];
            var pixel = new Pixel(ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a), false);
            builder.SetPixel(pixel, i % width, height - 1 - i / width);
        }
        return builder.Save();
    }

    static byte ToByte(float channel) => (byte)Mathf.RoundToInt(Mathf.Clamp01(channel) * 255);
}

public class Sprite : Object
{
    public Texture2D texture;
    public Rect rect;
    /// <summary>
    /// The pivot and pixelsPerUnit arguments are dropped; Unity's Sprite keeps both.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) => new() { texture = texture, rect = rect };
}

public class Material : Object
{
    public Texture mainTexture;
    public Color color = Color.white;
}

public class TextAsset(string text = "") : Object
{
    public string text = text;
}

public class AudioClip : Object;
public class Rigidbody : Component;
public class Collider : Component;
public class SkinnedMeshRenderer : Renderer;

public class SphereCollider : Collider
{
    public float radius = 0.5f;
}

public class Renderer : Component
{
    public Material material;
    /// <summary>
    /// Both names share one Material here; in Unity, reading material gives the renderer its own
    /// copy.
    /// </summary>
    public Material sharedMaterial { get => material; set => material = value; }
}

public class Animator : Behaviour
{
    /// <summary>
    /// Calls are only logged: no state machine runs and parameter values are not kept, so nothing
    /// can be read back as it can in Unity.
    /// </summary>
    void Log(string call) => Debug.Log("Animator " + name + ": " + call);
    public void SetTrigger(string name) => Log("SetTrigger " + name);
    public void SetBool(string name, bool value) => Log("SetBool " + name + " " + value);
    public void SetInteger(string name, int value) => Log("SetInteger " + name + " " + value);
    public void SetFloat(string name, float value) => Log("SetFloat " + name + " " + value);
    public void Play(string stateName) => Log("Play " + stateName);
}

public class Animation : Behaviour
{
    public bool Play(string animation = "")
    {
        Debug.Log("Animation " + name + ": Play " + animation);
        return true;
    }
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    /// <summary>
    /// Play only logs the clip name; no sound is made.
    /// </summary>
    public void Play() => Debug.Log("AudioSource " + name + ": Play " + clip?.name);
    public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Debug.Log("AudioSource " + name + ": PlayOneShot " + clip?.name);
}

#pragma warning disable CS9113
public sealed class SerializeField : Attribute;
public sealed class HideInInspector : Attribute;
public sealed class TooltipAttribute(string tooltip) : Attribute;
public sealed class RangeAttribute(float min, float max) : Attribute;
public sealed class TextAreaAttribute(int minLines = 3, int maxLines = 3) : Attribute;
[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
public sealed class HeaderAttribute(string header) : Attribute;
[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
public sealed class SpaceAttribute(float height = 8) : Attribute;

public sealed class RequireComponent(Type type) : Attribute
{
    public Type type = type;
}

public sealed class CreateAssetMenuAttribute : Attribute
{
    public string fileName, menuName;
}

public struct Vector2(float x, float y)
{
    public float x = x, y = y;
}

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;
    public static Vector3 zero => default;
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
}

public struct Quaternion
{
    public float x, y, z, w;
    public static Quaternion identity => new() { w = 1 };
}

public struct Color(float r, float g, float b, float a = 1)
{
    public float r = r, g = g, b = b, a = a;
    public static Color white => new(1, 1, 1);
    public static Color black => new(0, 0, 0);
    public static Color red => new(1, 0, 0);
    public static Color green => new(0, 1, 0);
    public static Color clear => default;
}

public struct Rect(float x, float y, float width, float height)
{
    public float x = x, y = y, width = width, height = height;
}

public static class Mathf
{
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0, 1);
    public static float Abs(float v) => Math.Abs(v);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static int Min(int a, int b) => Math.Min(a, b);
    public static int Max(int a, int b) => Math.Max(a, b);
    public static int RoundToInt(float v) => (int)Math.Round(v);
}
