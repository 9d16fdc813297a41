/*
 * Wraps the Button on the same object. Awake caches it and Start can disable it.
 * InteractableToggle and AddClickEvent act on the cached Button, so Awake must have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace BrivaRix.UI
{
    public class UIButton : UIBase
    {
        public bool notInteractableAtStart;
        Button _button;

        protected override void Awake()
        {
            _button = GetComponent<Button>();
        }

        protected override void Start()
        {
            if (notInteractableAtStart)
                _button.interactable = false;

            base.Start();
        }

        public void InteractableToggle(bool isActive)
        {
            _button.interactable = isActive;
        }

        public void AddClickEvent(UnityAction onCallback)
        {
            _button.onClick.AddListener(onCallback);
        }
    }
}
