/*
 * Spawns cars from CarPrefab one at a time at RespawnPoint, giving each EndPoint as its target,
 * CarSpeed, a side and a reference back to this component. OnRoad stays true until DestroyFromList
 * removes the car and clears it.
 */
using UnityEngine;
using static CarOnStreet;

public class CarOnStreet : MonoBehaviour
{
    public enum Type { Left, Right }
    float TimeSpawn;
    
    [Header("Setting")]
    public float CarSpawnTime = 10;
    public float CarSpeed = 3;

    [Header("Set car way to target (Left / Right)")]
    public Type TargetSide = Type.Right;

    bool OnRoad;

    [Header("Gameobject")]
    public GameObject CarPrefab;
    public GameObject RespawnPoint;
    public GameObject EndPoint;

    // Start is called before the first frame update
    void Start()
    {
        SpawnCar();
    }

    // Update is called once per frame
    void Update()
    {
        // If a car is removed while the timer is zero, the next car spawns at once. Otherwise
        // spawns are at least CarSpawnTime apart and also wait for the road to clear.
        if (TimeSpawn > 0)
        {
            // The clamp keeps the timer from going below zero.
            TimeSpawn = Mathf.Clamp(TimeSpawn -= Time.deltaTime, 0, CarSpawnTime);
        }
        else
        {
            if (!OnRoad)
            {
                SpawnCar();
                TimeSpawn = CarSpawnTime;
            }
        }
    }

    public void SpawnCar()
    {
        CarController CC = Instantiate(CarPrefab, RespawnPoint.transform.position, Quaternion.Euler(new Vector3(0,180,0))).GetComponent<CarController>();
        CC.carOnStreet = this.GetComponent<CarOnStreet>();

        CC.speed = CarSpeed;
        CC.Target = EndPoint;

        // Right keeps the sprite's scale at 1 and Left mirrors it on x; Side carries the same
        // choice as a string.
        if (TargetSide == Type.Right)
        {
            CC.CarSprite.transform.localScale = new Vector3(1,1,1);
            CC.Side = "Right";
        }
        else if (TargetSide == Type.Left)
        {
            CC.CarSprite.transform.localScale = new Vector3(-1, 1, 1);
            CC.Side = "Left";
        }
        OnRoad = true;
    }

    public void DestroyFromList(GameObject car)
    {
        Destroy(car.gameObject);
        OnRoad = false;
    }
}
