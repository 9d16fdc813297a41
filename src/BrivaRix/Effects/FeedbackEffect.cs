/*
 * Destroys its own GameObject a given number of seconds after Initialise is called, using a
 * coroutine that waits and then destroys it.
 */
using System.Collections;
using UnityEngine;

namespace BrivaRix.Effects
{
    /// <summary>
    /// Controls touch feedback/ Particle Effect
    /// </summary>
    public class FeedbackEffect : MonoBehaviour
    {

        public void Initialise(float durationToDestroy)
        {
            StartCoroutine(DestroyFeedback(durationToDestroy));
        }

        private IEnumerator DestroyFeedback(float duration)
        {
            yield return new WaitForSeconds(duration);
            Destroy(this.gameObject);
        }
    }
}
