// Stand-in for the Unity player (host): settings, scenes, frame loop and the user's typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Facebook.Unity;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static string Env(string key, string fallback) => Environment.GetEnvironmentVariable(key) ?? fallback;

    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo(Env("CULTURE", ""));
        PlayerPrefs.Folder = Env("PREFS_DIR", "prefs");
        Application.version = Env("APP_VERSION", "1.0.0");
        Application.systemLanguage = Enum.Parse<SystemLanguage>(Env("LANGUAGE", "Spanish"));
        Input.compass.supported = Env("COMPASS", "true") == "true";
        SystemInfo.supportsGyroscope = Input.gyro.enabled = Env("GYRO", "true") == "true";
        var fb = Env("FB_ACCOUNT", null)?.Split('|');
        if (fb != null) FB.Account = new FBAccount { name = fb[0], email = fb[1], picture = Scenes.Blank("facebook").texture };
        NativeGallery.ImagePath = Env("GALLERY_IMAGE", null);
        Scenes.ServerUrl = "ws://127.0.0.1:" + Env("SERVER_PORT", "3007") + "/socket.io/?EIO=4&transport=websocket";
        int frameMs = int.Parse(Env("FRAME_MS", "33"));

        var lines = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
            lines.Enqueue("quit");
        }) { IsBackground = true }.Start();

        Host.SceneBuilder = Scenes.Build;
        SceneManager.LoadScene("Menu");
        int waitFrames = 0;
        while (!Host.QuitRequested)
        {
            Host.Step(1f / 30);
            Thread.Sleep(frameMs);
            if (waitFrames > 0) waitFrames--;
            else if (lines.TryDequeue(out var line)) waitFrames = Run(line.Trim());
        }
        Host.Quit();
    }

    static int Run(string line)
    {
        var p = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0 || p[0].StartsWith("#")) return 0;
        Console.WriteLine("> " + line);
        switch (p[0])
        {
            case "show": Show(); return 0;
            case "wait": return (int)(float.Parse(p[1], CultureInfo.InvariantCulture) * 30);
            case "quit": Application.Quit(); return 0;
            case "gps":
                Input.location.lastData = new LocationInfo { latitude = float.Parse(p[1], CultureInfo.InvariantCulture), longitude = float.Parse(p[2], CultureInfo.InvariantCulture), horizontalAccuracy = 5, timestamp = Input.location.lastData.timestamp + 1 };
                return 0;
            case "push":
                var tb = p.Length > 2 ? p[2].Split(' ', 2) : new[] { "", "" };
                FirebaseMessaging.Deliver(p[1], tb[0], tb.Length > 1 ? tb[1] : "");
                return 0;
        }
        var go = p.Length > 1 ? Find(p[1]) : null;
        if (go == null)
        {
            Console.WriteLine("error: no such object: " + line);
            return 0;
        }
        switch (p[0])
        {
            case "type": go.GetComponent<InputField>().text = p.Length > 2 ? p[2] : ""; break;
            case "toggle": var t = go.GetComponent<Toggle>(); t.isOn = !t.isOn; break;
            case "select": go.GetComponent<Dropdown>().value = int.Parse(p[2]); break;
            case "tap": Host.Tap(go); break;
            case "click":
                var b = go.GetComponent<Button>();
                if (b != null && b.interactable) b.onClick.Invoke();
                else Console.WriteLine("error: not clickable: " + p[1]);
                break;
            default: Console.WriteLine("error: unknown command: " + p[0]); break;
        }
        return 0;
    }

    static IEnumerable<(string path, GameObject go)> Active(Transform t, string path)
    {
        if (!t.gameObject.activeSelf) yield break;
        path = path == null ? t.name : path + "/" + t.name;
        yield return (path, t.gameObject);
        for (int i = 0; i < t.childCount; i++)
            foreach (var x in Active(t.GetChild(i), path)) yield return x;
    }

    static IEnumerable<(string path, GameObject go)> All() => Host.Roots().ToList().SelectMany(r => Active(r.transform, null));

    static GameObject Find(string path) => All().FirstOrDefault(x => ("/" + x.path).EndsWith("/" + path)).go;

    static void Show()
    {
        Console.WriteLine("--- screen");
        foreach (var (path, go) in All())
        {
            var s = new List<string>();
            var text = go.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text)) s.Add("\"" + text.text + "\"");
            var field = go.GetComponent<InputField>();
            if (field != null) s.Add("field \"" + (field.inputType == InputField.InputType.Password ? new string('*', field.text.Length) : field.text) + "\"");
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) s.Add(toggle.isOn ? "[x]" : "[ ]");
            var drop = go.GetComponent<Dropdown>();
            if (drop != null && drop.options.Count > drop.value) s.Add("choice \"" + drop.options[drop.value].text + "\"");
            var image = go.GetComponent<Image>();
            if (image != null && image.sprite != null) s.Add("image " + image.sprite.name);
            var button = go.GetComponent<Button>();
            if (button != null) s.Add(button.interactable ? "button" : "button (off)");
            var skin = go.GetComponent<SkinnedMeshRenderer>();
            if (skin != null && skin.material != null) s.Add("skin " + skin.material.name);
            if (go.GetComponent<SphereCollider>() != null) s.Add($"at {go.transform.position.x:0},{go.transform.position.z:0}");
            if (s.Count > 0) Console.WriteLine(path + ": " + string.Join(" ", s));
        }
        foreach (var label in GUI.Labels) Console.WriteLine("GUI: " + label);
        Console.WriteLine("---");
    }
}
