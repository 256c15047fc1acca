using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The traffic prefabs of an online race, from which both sides build the host's traffic.
/// </summary>
public class CarRepoMultiplayerAI : MonoBehaviour
{
    public List<GameObject> cars = new List<GameObject>();

    private static CarRepoMultiplayerAI _instance;

    public static CarRepoMultiplayerAI Instance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    public static GameObject GetCar(int index)
    {
        if (index < 0 || index >= _instance.cars.Count)
        {
            return null;
        }
        return Instantiate(_instance.cars[index]);
    }
}
