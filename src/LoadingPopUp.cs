/*
 * Scene-wide loading overlay: Awake registers the instance, and Open and Close show or hide its
 * panel.
 */
using UnityEngine;

public class LoadingPopUp : MonoBehaviour
{
    public static LoadingPopUp Instance { get; private set; }

    [SerializeField]
    GameObject panel;

    void Awake()
    {
        Instance = this;
    }

    public void Open()
    {
        panel.SetActive(true);
    }

    public void Close()
    {
        panel.SetActive(false);
    }
}
