using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Start and Update have empty bodies, so attaching this component changes nothing.
/// </summary>
public class EteamManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
