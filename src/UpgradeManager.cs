using Racing;
using UnityEngine;

/// <summary>
/// Applies the upgrades the player owns to a bike.
/// </summary>
public class UpgradeManager : MonoBehaviour
{
    public float speedPerUpgrade = 10f;
    public float accelerationPerUpgrade = 5f;

    private static UpgradeManager _instance;

    public static UpgradeManager Instance()
    {
        if (null == _instance)
        {
            _instance = new GameObject("UpgradeManager").AddComponent<UpgradeManager>();
        }
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    public void ApplyUpgrades(RoarCar car)
    {
        // A GameSettings.OwnedItems entry "<bike name>:<upgrade>" is one upgrade of that bike.
        string prefix = car.name + ":";
        foreach (string item in GameSettings.OwnedItems)
        {
            if (item.StartsWith(prefix))
            {
                car.maxSpeed += speedPerUpgrade;
                car.acceleration += accelerationPerUpgrade;
            }
        }
    }
}
