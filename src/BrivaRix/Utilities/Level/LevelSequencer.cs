using UnityEngine;
using BrivaRix.Core;

namespace BrivaRix.Utilities.Level
{
    /// <summary>
    /// Runs a level's tasks in order. Next starts the next task's step; once the running task marks
    /// itself finished, its step's OnExit is called and the following task starts. Empty slots are
    /// passed over.
    /// </summary>
    public class LevelSequencer : MonoBehaviour
    {
        public LevelSequencerTask[] taskOrder = new LevelSequencerTask[2];

        private int _currentIndex = -1;
        private LevelSequencerTask _currentTask;

        public void Next ()
        {
            _currentTask = null;

            while (++_currentIndex < taskOrder.Length) {
                if (taskOrder[_currentIndex] != null) {
                    _currentTask = taskOrder[_currentIndex];
                    _currentTask.taskFinished = false;
                    _currentTask.step.Execute ();
                    return;
                }
            }
        }

        public void ResetSequencer ()
        {
            if (_currentTask != null) {
                _currentTask.step.OnExit ();
            }

            _currentTask = null;
            _currentIndex = -1;
        }

        private void Update ()
        {
            if (_currentTask != null && _currentTask.taskFinished) {
                _currentTask.step.OnExit ();
                Next ();
            }
        }
    }
}
