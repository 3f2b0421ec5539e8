/*
 * Pooled coin: Spawned marks it live, and DeSpawn returns it to TrafficManager once the car is
 * over 40 units past or 2 seconds after pickup.
 */
using UnityEngine;

public class CoinScript : MonoBehaviour 
{
    public TrafficManager manager;
    public Transform car;

    public bool isDead = true;

	void Start () 
    {
	
	}

    void Update()
    {
        if (!isDead)
        {
            if (car.position.z - transform.position.z > 40)
            {
                DeSpawn();
            }
        }
    }

    public void CoinTriggered()
    {
        collider.enabled = false;
        TweenPosition.Begin(gameObject, 2.0f, transform.position + Vector3.up * 50.0f).method = UITweener.Method.EaseOut;
        TweenAlpha.Begin(gameObject, 1.0f, 0.0f).method = UITweener.Method.EaseOut;
        Invoke("DeSpawn", 2.0f);
    }

    void DeSpawn()
    {
        // Cancelling the pending call stops a second return, and the zero-length tween restores
        // full alpha for reuse.
        CancelInvoke("DeSpawn");
        isDead = true;
        manager.DeSpawnCoin(gameObject);

        TweenAlpha.Begin(gameObject, 0.0f, 1.0f);
    }

    public void Spawned()
    {
        isDead = false;
    }
}
