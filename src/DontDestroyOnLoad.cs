/*
 * Keeps this GameObject alive across scene loads, starting from Start.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
