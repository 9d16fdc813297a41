/*
 * Sequencer step that shows a dialogue object and starts its dialogue, then hides it on exit.
 */
using UnityEngine;
using UnityEngine.Events;
using BrivaRix.Core;

namespace BrivaRix.Utilities.Level
{
    public class DialogueWrapper : BrivaRixBase
    {
        public GameObject dialogueObject;
        public DialogLoader dialogueScript;

        public override void Execute (UnityAction onComplete = null)
        {
            if (dialogueScript != null) {
                // Nothing is shown unless a dialogue script is set.
                dialogueObject.SetActive (true);
                dialogueScript.StartDialogue ();
            }
        }

        public override void OnExit ()
        {
            dialogueObject.SetActive (false);
            base.OnExit ();
        }
    }
}
