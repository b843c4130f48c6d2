/*
 * A serializable record for a map point of interest: id, name, address, latitude and longitude,
 * phone number, a fixed category and a free-text type.
 */
using System;
using UnityEngine;

[Serializable]
public class POI
{
    public enum Category
    {
        church,
        tourism,
        fun,
        health,
        shop,
        services,
        bank,
        transport,
        food,
        lodging
    }
    
    public string id;
    public string name;
    public string address;
    
    public double lat;
    public double lng;

    private double[] coordinates = new double[2];

    public string phoneNumber;
    public Category category;
    public string type;

    private GameObject prefab;

    private bool isEnabled;
}
