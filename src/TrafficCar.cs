using UnityEngine;

/// <summary>
/// A pooled traffic car or blocker: drives forward at speed until it is dead (hit), and goes back to
/// its pool once it is left behind.
/// </summary>
public class TrafficCar : MonoBehaviour
{
    public TrafficManager manager;
    public Transform car;
    public float speed;
    public bool isDead = true;

    bool pooled = true;

    void Update()
    {
        if (!isDead)
        {
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
        }

        // Cars more than 40 units behind the car, passed or knocked away, return to the pool once,
        // though a knock-away tween may still be moving them.
        if (!pooled && car.position.z - transform.position.z > 40)
        {
            pooled = true;
            manager.DeSpawnCar(gameObject);
        }
    }

    public void Spawned()
    {
        isDead = false;
        pooled = false;
        // A crash switches the collider off; a car taken from the pool collides again.
        collider.enabled = true;
    }
}
