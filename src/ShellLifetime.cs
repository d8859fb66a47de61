/*
 * Ejects a physics body each time it is enabled: velocities are cleared, a randomized relative
 * impulse is applied one frame later, and after maxLifeTime the object is passed to Recycle.
 */
using System.Collections;
using UnityEngine;

public class ShellLifetime : MonoBehaviour
{
    public float maxLifeTime = 1;
    public float force = 0.2f;

    Rigidbody rb;
    Vector3 dir;
    float lifetime;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    void OnEnable()
    {
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        StartCoroutine(LifeTime());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator LifeTime()
    {
        yield return null;
        // Each of x and y is scaled by 0.8–1.2 and z is fixed at a tenth; a force of 0.2 gives x
        // and y between 0.16 and 0.24 and z of 0.02.
        dir = new Vector3(force * Random.Range(0.8f, 1.2f), force * Random.Range(0.8f, 1.2f), force * 0.1f);
        rb.AddRelativeForce(dir, ForceMode.Impulse);
        lifetime = 0;
        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }
        this.gameObject.Recycle();
    }
}
