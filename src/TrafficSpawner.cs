using UnityEngine;

/// <summary>
/// Places the traffic cars evenly along a looping path and sets each one driving it.
/// </summary>
public class TrafficSpawner : MonoBehaviour
{
    [Header("Машины")]
    [Tooltip("Префаб машины с компонентом TrafficCar")]
    public TrafficCar carPrefab;
    [Tooltip("Сколько машин ездит по маршруту")]
    public int carCount = 3;

    [Header("Маршрут (замкнутый)")]
    public Transform[] path;

    [Header("Движение")]
    public float speed = 8f;
    public float rotateSpeed = 5f;
    [Tooltip("На каком расстоянии точка маршрута считается пройденной")]
    public float waypointDistance = 1f;
    [Tooltip("На каком расстоянии машина останавливается за другой машиной")]
    public float stopDistance = 6f;

    private void Start()
    {
        for (int i = 0; i < carCount; i++)
        {
            // Машины расставлены по точкам маршрута равномерно и смотрят на следующую точку
            int index = i * path.Length / carCount;
            int next = (index + 1) % path.Length;
            Vector3 position = path[index].position;
            TrafficCar car = Instantiate(carPrefab, position, Quaternion.LookRotation(path[next].position - position));
            car.Setup(path, next, speed, rotateSpeed, waypointDistance, stopDistance);
        }
    }
}
