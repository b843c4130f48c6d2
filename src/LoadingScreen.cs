/*
 * Keeps a single instance that toggles a loading panel and tells ScreenStatusChanged subscribers
 * the new state; a later duplicate destroys its own object.
 */
using System;
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    public static LoadingScreen Instance { get; private set; }
    
    public Action<bool> ScreenStatusChanged;

    [SerializeField] private GameObject _panelCargando = null;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Debug.LogWarning("No se permiten dos instancias del singleton '[LoadingScreen]'");
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
    }
    
    public void ShowLoadingPanel(bool show)
    {
        // With no panel assigned, the call does nothing and no event is raised.
        if (null == _panelCargando) return;
        
        _panelCargando.SetActive(show);
        ScreenStatusChanged?.Invoke(show);
    }


}
