/*
 * Shows a one-time device check panel with on/off icons for gyroscope, compass and graphics
 * capacity, plus a text listing whatever is missing. Start skips the check when a saved
 * PlayerPrefs flag says the device was already tested. Otherwise RunSystemCheck marks the gyro and
 * compass at once and waits for the required FPSCalculator to report a frame rate. That callback
 * marks the quality icon, saves the chosen quality and the tested flag through SettingsManager,
 * then reveals the panel. Disabling the component calls SettingsManager.UpdateDeviceData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// This script is for show a preview of the user device. It will notify if
/// there is some missing feature or the performance not work
/// </summary>
[RequireComponent(typeof(FPSCalculator))]
public class SystemCheckStatus : MonoBehaviour
{

    [SerializeField]
    Sprite on;

    [SerializeField]
    Sprite off;

    private FPSCalculator fpsCalc;

    [SerializeField]
    Image maxQuality;

    [SerializeField]
    Image gyro;

    [SerializeField]
    Image compass;

    [SerializeField]
    Text problemsDescription;

    [SerializeField]
    GameObject panelBackground;

    private const string noMaxFxDesc = "Tu telefono no reune las requisitos necesarios para jugar FollowDorlaTra! con la maxima calidad grafica." +
            "\r\n\r\nHemos desactivado algunas carateristicas y fx para que tu experiencia de juego no se vea afectada. Puedes cambiar esta configuracion en el menu Ajustes.";
    private const string noCompassDesc = "Tu telefono no cuenta con compass, o esta desactivado. No funcionara el giro automatico de la camara";
    private const string noGyroDesc = "Tu telefono no cuenta con giroscopio, o esta desactivado. NO TIENE USO DE MOMENTO";


    void Reset()
    {
        // Unity calls Reset when the component is added or reset in the Inspector; the object
        // needs at least one child, or GetChild throws.
        panelBackground = transform.GetChild(0).gameObject;
    }

    void Awake()
    {
        fpsCalc = GetComponent<FPSCalculator>();
    }


    void Start()
    {

        if(SettingsManager.IsDeviceSystemChecked)
        {
            // Deactivating here also fires OnDisable, so UpdateDeviceData runs on this path too.
            gameObject.SetActive(false);
        } else
        {
            RunSystemCheck();
        }
    }

    public void RunSystemCheck()
    {
        problemsDescription.text = string.Empty;
        // The compass is switched on only long enough to read its state, then the last line
        // restores the old value.
        var tempState = Input.compass.enabled;
        Input.compass.enabled = true;

        // The panel is revealed only from OnGetFPS, so it stays as authored until the
        // FPSCalculator raises onResultFPS.
        if (fpsCalc) fpsCalc.onResultFPS += OnGetFPS;
        
        // The gyro counts as present only if the device supports one and it is currently enabled.
        SetItemModalStatus(gyro, SystemInfo.supportsGyroscope && Input.gyro.enabled, noGyroDesc);
        SetItemModalStatus(compass, Input.compass.enabled, noCompassDesc);

        Input.compass.enabled = tempState;
    }

    public void SetItemModalStatus(Image image, bool mode, string problemDesc)
    {
        image.color = Color.white;
        image.sprite = mode ? on : off;
        // Each missing feature adds its text plus a blank line. OnGetFPS trims the trailing
        // newlines.
        problemsDescription.text += mode ? "" : problemDesc + "\n\n";
    }

    public void OnGetFPS(float fps)
    {
        Debug.LogWarning("fps from systemcheck " + fps);

        // For example, 15 fps or more selects Better and the on icon; 14.9 selects Normal, the off
        // icon and the reduced-effects text.
        bool elegibleToMaxGraphics = fps >= 15;
        GraphicsQuality quality = elegibleToMaxGraphics ? GraphicsQuality.Better : GraphicsQuality.Normal;
        
        SetItemModalStatus(maxQuality, elegibleToMaxGraphics, noMaxFxDesc);
        
        SettingsManager.UpdateDeviceSettings(quality);

        panelBackground.SetActive(true);

        problemsDescription.text = problemsDescription.text.Trim();

        // When every check passed, the text is empty after Trim and the description object is
        // hidden.
        problemsDescription.gameObject.SetActive(!string.IsNullOrWhiteSpace(problemsDescription.text));
        

    }

    private void OnDisable()
    {
        print("El panel CheckSystem ha sido desactivado");

        SettingsManager.UpdateDeviceData();
        
    }

}

static class SettingsManager
{

    public static void UpdateDeviceData()
    {
        Debug.Log("TODO: Device data UPDATED");
    }

    public static void UpdateDeviceSettings(GraphicsQuality quality)
    {
        Debug.Log("TODO: Device Settings UPDATED to: "+ quality.ToString());
        // IsDeviceSystemChecked reads this flag, so after the first result, later Starts skip the
        // check.
        PlayerPrefs.SetInt("deviceTested", 1);
    }

    public static bool IsDeviceSystemChecked => PlayerPrefs.GetInt("deviceTested", 0) == 1;
}
