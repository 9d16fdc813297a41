/*
 * Shows or hides a controlled GameObject and turns the scene's NewControlsScript on or off through
 * ObjectToggle; the object is hidden at Awake and the controls component is looked up at Start.
 */
using UnityEngine;

/// <summary>
/// Energy Block Visuals
/// </summary>
namespace BrivaRix.Effects
{
    public class EnergyBlast : MonoBehaviour
    {
        public GameObject ObjectToControl;
        private NewControlsScript ncs;

        private void Awake()
        {
            if (ObjectToControl != null)
            {
                ObjectToControl.SetActive(false);
            }
        }

        // Use this for initialization
        void Start() 
        {
            ncs = FindObjectOfType<NewControlsScript>();
        }

        /// <summary>
        /// Mode 0 hides the object and disables the controls, mode 1 shows it and leaves the
        /// controls unchanged, and mode 2 shows it and enables the controls; any other mode does
        /// nothing.
        /// </summary>
        public void ObjectToggle(int mode)
        {
            switch (mode)
            {
                case 0:
                    ObjectToControl.SetActive(false);

                    if (ncs != null)
                    {
                        ncs.enabled = false;
                    }
                    else
                    {
                        // Searches again in case the lookup at Start found nothing or ObjectToggle
                        // runs before Start.
                        ncs = FindObjectOfType<NewControlsScript>();
                        ncs.enabled = false;
                    }

                    break;
                case 1:
                    ObjectToControl.SetActive(true);
                    break;
                case 2:
                    ObjectToControl.SetActive(true);

                    if (ncs != null)
                    {
                        ncs.enabled = true;
                    }
                    else
                    {
                        ncs = FindObjectOfType<NewControlsScript>();
                        ncs.enabled = true;
                    }
                    break;
            }
        }
    }
}
