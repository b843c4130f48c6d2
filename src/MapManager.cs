/*
 * Waits for the location service to set its origin, records that spot as CentralCoords, then on
 * every location update checks how far the local player has moved in world space. Crossing
 * resetCentralDist re-initialises the online player through NetworkService and makes the current
 * position the new baseline.
 */
using System.Collections;
using System.Collections.Generic;
using NorviRen.FollowDORLATRA.Networking;
using UnityEngine;
using GoShared;
using Pathfinding.RVO;
using UnityEngine.UI;

public class MapManager : MonoBehaviour
{
    [HeaderAttribute("CentralPosition")]
    [SerializeField] private float resetCentralDist=300f;
    public Coordinates CentralCoords { get; private set; }
    
    
    //PRIVATE
    private NetworkService _ns;
    private LocationManager _location;
    private Vector3 oldPosition;
    private LocalPlayer _player;

    private void Start()
    {
        _player = FindObjectOfType<LocalPlayer>();
        if (_player != null)
        {
            oldPosition = _player.transform.position;
        }
        
        _location = FindObjectOfType<LocationManager>();
        _ns = FindObjectOfType<NetworkService>();

        StartCoroutine(SubscribeToLocationChanges());

    }

    private void OnDrawGizmosSelected()
    {
        if (CentralCoords!=null)  
            DrawGizmos.Drawer.DrawCircle(CentralCoords.convertCoordinateToVector(),Color.red,resetCentralDist);
        
    }

    IEnumerator SubscribeToLocationChanges()
    {
        // Yields until the origin is set, so CentralCoords stays null and no location listener is
        // attached before then.
        yield return _location.WaitForOriginSet();
        CentralCoords=new Coordinates(_location.currentLocation.latitude,_location.currentLocation.longitude);
        _location.onLocationChanged.AddListener(TryReinitPlayerIngame);
    }

    void UnsubscribeToLocationChanges()
    {
        // RemoveAllListeners clears every listener on both events, including ones added by other
        // components.
        _location.onOriginSet.RemoveAllListeners();
        _location.onLocationChanged.RemoveAllListeners();
    }

    void TryReinitPlayerIngame(Coordinates newPos)
    {
        // newPos is not used; distance is measured between transform positions. With the default
        // 300, a move from (0,0,0) to (200,0,250) gives about 320 and triggers a re-init.
        var dist = (oldPosition - _player.transform.position).magnitude;
        if(dist > resetCentralDist) // Chequeo si me movi mas de X unidades 
        {
            oldPosition = _player.transform.position;
            
            Debug.LogWarning("<color=green> Dist: "+dist+" Acc: " + Input.location.lastData.horizontalAccuracy + " < " + _location.desiredAccuracy +
                            "\n > TRYING --> InitOnlinePlayer()!</color>" );
            _ns.InitOnlinePlayer();
            
        }
    }

    private void OnDestroy()
    {
        UnsubscribeToLocationChanges();
    }
}
