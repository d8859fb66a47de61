/*
 * Starts the Explode coroutine each time the object is enabled and stops all its coroutines on
 * disable. As shown, Explode waits one frame and then ends.
 */
using UnityEngine;
using System.Collections;
 
namespace UnityStandardAssets.Effects
{
    public class ExplosionPhysicsForce : MonoBehaviour
    {
        public float explosionForce = 4;
 
 
        private void OnEnable ()
        {
            StartCoroutine (Explode ());
        }
 
        private void OnDisable ()
        {
            StopAllCoroutines ();
        }
 
        private IEnumerator Explode ()
        {
            yield return null;
        }
    }
}
