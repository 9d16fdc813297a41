/*
 * Base component whose Execute, taking an optional completion callback, and OnExit do nothing
 * until a subclass overrides them.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BrivaRix.Core
{
    public class BrivaRixBase : MonoBehaviour
    {
        public virtual void Execute (UnityAction onComplete = null)
        {
        }

        public virtual void OnExit ()
        {
        }
    }
}
