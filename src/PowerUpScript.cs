using UnityEngine;

/// <summary>
/// A pooled shield power-up: goes back to its pool when taken or once it is left behind.
/// </summary>
public class PowerUpScript : MonoBehaviour
{
    public TrafficManager manager;
    public Transform car;

    public bool isDead = true;

    void Update()
    {
        // A power-up more than 40 units behind the car returns to the pool untaken.
        if (!isDead && car.position.z - transform.position.z > 40)
        {
            DeSpawn();
        }
    }

    public void PowerUpTriggered()
    {
        collider.enabled = false;
        DeSpawn();
    }

    void DeSpawn()
    {
        isDead = true;
        manager.DeSpawnPowerUp(gameObject);
    }

    public void Spawned()
    {
        isDead = false;
    }
}
