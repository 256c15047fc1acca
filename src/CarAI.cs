using UnityEngine;

/// <summary>
/// A traffic car. It rides along +z at its own speed while the race runs; a child trigger on
/// GameManager.INTERACT_LAYER is what the bike's trigger reports as a near miss.
/// </summary>
public class CarAI : MonoBehaviour
{
    public float speed = 70f;
    // A bike that comes in this much faster than the car crashes; a slower impact is a knock.
    public float fatalSpeedDifference = 50f;

    private int _id = -1;

    void Update()
    {
        if (null == GameManager.Instance || GameManager.Instance.State != GameManager.GameState.Playing)
        {
            return;
        }
        transform.position = transform.position + new Vector3(0f, 0f, speed * RoarCar.SPEED_TO_UNITS * Time.deltaTime);
    }

    public void SetId(int id)
    {
        _id = id;
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    void OnCollisionEnter(Collision collision)
    {
        RoarCar car = collision.gameObject.GetComponent<RoarCar>();
        if (null == car || null == GameManager.Instance || car != GameManager.Instance.myRoarCar)
        {
            return;
        }
        bool isFatal = car.currSpeed - speed > fatalSpeedDifference;
        GameManager.Instance.OnCarHit(isFatal);
        if (isFatal)
        {
            GameManager.Instance.Explode(transform.position);
            // Online, the wreck leaves the road so the respawned bike does not meet it again;
            // solo traffic cars have no id.
            GameManager.Instance.DisableTrafficCar(_id);
        }
    }
}
