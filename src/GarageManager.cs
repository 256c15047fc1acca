/*
 * Shows one car at a time from CarRepository on a spinning holder and lets the player step through
 * them. Start picks the index whose 귤 matches GameSettings.SelectedVehicle, or keeps 0 if none
 * matches. NextCar and PreviousCar pass the list count to IndexMath.Wrap. Each path ends in
 * ShowCar.
 */
using UnityEngine;
using Racing;
using UnityEngine.SocialPlatforms;

public class GarageManager : MonoBehaviour
{

    public Transform carHolder;
    int carIndex;

    public RoarCar CurrentCar { get; private set; }

    public static bool IsOpen { get; set; }

    public static GarageManager Instance { get; private set; }

    static GarageManager()
    {
        IsOpen = true;
    }

    public void NextCar()
    {
        carIndex = IndexMath.Wrap(carIndex + 1, CarRepository.Instance().ace.Count);
        ShowCar();
    }

    public void PreviousCar()
    {
        carIndex = IndexMath.Wrap(carIndex - 1, CarRepository.Instance().ace.Count);
        ShowCar();
    }

    void ShowCar()
    {
        if (null != CurrentCar)
        {
            // Destroy the previous car first so only one sits under carHolder.
            Destroy(CurrentCar.gameObject);
        }

        CurrentCar = CarRepository.Instance().GetCar(carIndex);
        // If GetCar yields null, the holder stays empty.
        if (null != CurrentCar)
        {
            CurrentCar.transform.parent = carHolder;
            CurrentCar.transform.localPosition = new Vector3(0f, 0.8f, 0);
            CurrentCar.transform.localEulerAngles = Vector3.zero;

            CurrentCar.UpdateView();
            CurrentCar.SetRiderName(GameSettings.PlayerName);
            UpgradeManager.Instance().ApplyUpgrades(CurrentCar);
        }


    }

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // Restores normal time and unpauses audio.
        Time.timeScale = 1;
        AudioListener.pause = false;
        for (int i = 0; i < CarRepository.Instance().ace.Count; i++)
        {
            CarEntry entry = CarRepository.Instance().ace[i];
            if (entry.귤 == GameSettings.SelectedVehicle)
            {
                carIndex = i;
                break;
            }
        }
        ShowCar();
    }

    void Update()
    {
        // Spins 20 degrees per second about the holder's own Y axis, independent of frame rate.
        carHolder.Rotate(0, Time.deltaTime * 20, 0);
    }

}
