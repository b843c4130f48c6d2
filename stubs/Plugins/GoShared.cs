// Stand-in for the GoShared location plug-in (coordinates, device location, map holder).
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace GoShared
{
    public class Coordinates
    {
        const double R = 6378137;
        public static Coordinates worldOrigin;
        public double latitude, longitude;

        public Coordinates(double lat, double lng)
        {
            latitude = lat;
            longitude = lng;
        }

        static double Rad(double deg) => deg * Math.PI / 180;
        static double MercY(double lat) => Math.Log(Math.Tan(Math.PI / 4 + Rad(lat) / 2));

        public Vector3 convertCoordinateToVector() => new Vector3((float)(R * Rad(longitude - worldOrigin.longitude)), 0,
            (float)(R * (MercY(latitude) - MercY(worldOrigin.latitude))));
    }

    public class GOLocationEvent : UnityEvent<Coordinates> { }

    public class LocationManager : MonoBehaviour
    {
        public GOLocationEvent onLocationChanged = new GOLocationEvent();
        public GOLocationEvent onOriginSet = new GOLocationEvent();
        public Coordinates currentLocation, worldOrigin;
        public float desiredAccuracy = 50;
        double _lastFix;

        void Update()
        {
            var d = Input.location.lastData;
            if (d.timestamp == _lastFix)
                return;
            _lastFix = d.timestamp;
            currentLocation = new Coordinates(d.latitude, d.longitude);
            if (worldOrigin == null)
            {
                Coordinates.worldOrigin = worldOrigin = currentLocation;
                onOriginSet.Invoke(currentLocation);
            }
            onLocationChanged.Invoke(currentLocation);
        }

        public IEnumerator WaitForOriginSet()
        {
            while (worldOrigin == null)
                yield return null;
        }
    }

    public class GOMap : MonoBehaviour
    {
        public LocationManager locationManager;
    }
}
