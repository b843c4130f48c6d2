/*
 * Serializable item records: ItemData carries an item's description and the amounts it gives, and
 * MapItem places an item by id at a latitude and longitude, keeping the scene object shown for it
 * in a private serialized field reached through get and set methods.
 */
using UnityEngine;

namespace NorviRen.FollowDORLATRA.Networking
{
    [System.Serializable]
    public class ItemData
    {
        public int itemId;
        public string nombre;
        public string descripcion;
        public string tipo;
        public string photo;
        public bool stackable;
        public int energia;
        public int hidratacion;
        public int salud;
        public int maxAmmo;
        public bool removeInfection;
        public bool cureZombieState;
        public int coins;
    }


    [System.Serializable]
    public class MapItem
    {
        public int id, itemId;
        public double lat, lng;
        public string tipo;
        public BoxedType boxed;

        /// <summary>
        /// Serialized so the object reference survives Unity serialization while other code reaches
        /// it only through the two methods below.
        /// </summary>
        [SerializeField]
        private GameObject _container;

        public GameObject GetGameObject()
        {
            return _container;
        }

        public void SetGameObject(GameObject gameObject)
        {
            _container = gameObject;
        }
    }
}
