using UnityEngine;
using BrivaRix.Core;

namespace BrivaRix.Utilities.Level
{
    /// <summary>
    /// One task of a LevelSequencer. Its step runs when the task starts, and whatever the step drives
    /// sets taskFinished when it is done.
    /// </summary>
    public class LevelSequencerTask : MonoBehaviour
    {
        public BrivaRixBase step;
        public bool taskFinished;
    }
}
