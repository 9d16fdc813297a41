/*
 * Base for the UI panels: Show and Hide switch the GameObject's active state, and the two flags
 * make Awake or Initialise hide it. A subclass that overrides Awake or Initialise without calling
 * base loses that hiding.
 */
using UnityEngine;
using DG.Tweening;
using Core.Event;

namespace BrivaRix.UI
{
    public class UIBase : MonoBehaviour
    {
        public bool hideAfterAwake;
        public bool hideAfterInitialise;

        protected virtual void Awake()
        {
            if (hideAfterAwake)
                Hide();
        }

        protected virtual void Start()
        {
            
        }

        protected virtual void OnDestroy()
        {
            
        }

        public virtual void Initialise()
        {
            if (hideAfterInitialise)
                Hide();
        }

        public virtual void Show()
        {
            this.gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            Hide(payload: null);
        }

        public virtual void Hide(global::Core.Event.Payload payload = null)
        {
            this.gameObject.SetActive(false);
        }
    }
}
