using System.Collections.Generic;
using Racing;
using UnityEngine;

/// <summary>
/// The bikes the player can ride, as the scene lists them: each entry's name and prefab.
/// </summary>
public class CarRepository : MonoBehaviour
{
    public List<CarEntry> ace = new List<CarEntry>();

    private static CarRepository _instance;

    public static CarRepository Instance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    public RoarCar GetCar(int index)
    {
        if (index < 0 || index >= ace.Count)
        {
            return null;
        }
        GameObject car = Instantiate(ace[index].prefab);
        car.name = ace[index].귤;
        return car.GetComponent<RoarCar>();
    }

    public RoarCar GetCar(string name)
    {
        return GetCar(IndexOf(name));
    }

    // is there a bike of that name
    public bool HasCar(string name)
    {
        return IndexOf(name) >= 0;
    }

    private int IndexOf(string name)
    {
        return ace.FindIndex(entry => entry.귤 == name);
    }

    /// <summary>
    /// The same bike as GetCar, made ready to stand for a player of an online race.
    /// </summary>
    public NetEntity GetNetCar(string name)
    {
        RoarCar car = GetCar(name);
        if (null == car)
        {
            return null;
        }
        NetEntity entity = car.gameObject.AddComponent<NetEntity>();
        car.gameObject.AddComponent<RtmView>();
        car.gameObject.AddComponent<RtmPlayerSync>();
        return entity;
    }
}
