using UnityEngine;
using System.Collections;

/// <summary>
/// The camera: keeps its start offset from the car, and shakes at a crash.
/// </summary>
public class FollowCar : MonoBehaviour
{
    public Transform car;

    Vector3 offset;
    Vector3 shakeOffset;

    void Start()
    {
        offset = transform.position - car.position;
    }

    void LateUpdate()
    {
        transform.position = car.position + offset + shakeOffset;
    }

    public IEnumerator Shake(float duration, float magnitude)
    {
        float t = 0;
        while (t < duration)
        {
            shakeOffset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * magnitude;
            t += Time.deltaTime;
            yield return null;
        }
        shakeOffset = Vector3.zero;
    }
}
