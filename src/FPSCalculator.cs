/*
 * Measures frame rate. Update keeps a smoothed frame time, which OnGUI can optionally draw. A
 * coroutine started in Start samples the current rate once per second until about five seconds of
 * scaled game time have passed, then publishes the mean through FPSavg and onResultFPS.
 */
using UnityEngine;
using System.Collections;
using System;

public class FPSCalculator : MonoBehaviour {

    float deltaTime = 0f;

    float time = 0f;
    float fps;

    [SerializeField] bool displayFPS;
    [SerializeField] const int avgTime = 5;
    public float FPSavg { get; private set; }

    public Action<float> onResultFPS;

    void Start()
    {
        StartCoroutine(GetAverageFPS());
    }

	void Update ()
    {
        // Exponential smoothing moves the estimate 10% toward each frame's unscaled time; at a
        // steady 20 ms the reading settles at 50 fps.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        time += Time.deltaTime;
        fps = 1.0f / deltaTime;
    }

    private void OnGUI()
    {
        if (!displayFPS) return;

        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0f, 0f, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperRight;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(0.0f, 255f, 0.5f, 1.0f);
        float msec = deltaTime * 1000.0f;
        string text = string.Format("{0:0.0} ms ({1:0.} fps) - {2:0.} avg", msec, fps, FPSavg);
        GUI.Label(rect, text, style);
    }

    IEnumerator GetAverageFPS()
    {
        int cont = 0;
        float currentFPS = 0;

        while (time <= avgTime)
        {
            currentFPS += fps;
            cont++;
            yield return new WaitForSeconds(1f);
        }

        FPSavg = currentFPS / cont;
        onResultFPS?.Invoke(FPSavg);
        Debug.LogWarning("PROMEDIO DE FPS en " + avgTime + "seg: " + FPSavg);
    }
}
