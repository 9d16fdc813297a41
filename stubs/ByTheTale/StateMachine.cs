// Stand-in for ByTheTale's state machine (ByTheTale.StateMachine): a MonoBehaviour that owns a set
// of states and runs the current one each frame. Written for this project from the game's own
// calls, not that library's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ByTheTale.StateMachine
{
    public class State
    {
        public MachineBehaviour machine;

        /// <summary>Called once, when the machine starts, after every state was added.</summary>
        public virtual void Initialize() { }
        public virtual void Enter() { }
        /// <summary>Called every frame while this is the current state.</summary>
        public virtual void Execute() { }
        public virtual void Exit() { }
    }

    /// <summary>Start adds the states, initializes them and enters the initial one; Update runs the
    /// current state. No Awake here: the game's machines define their own.</summary>
    public abstract class MachineBehaviour : MonoBehaviour
    {
        [NonSerialized] private readonly List<State> _states = new List<State>();
        [NonSerialized] private State _initial;
        [NonSerialized] private State _current;

        public abstract void AddStates();

        public void AddState<T>() where T : State, new()
        {
            if (Find(typeof(T)) != null) return;
            _states.Add(new T { machine = this });
        }

        public void SetInitialState<T>() where T : State { _initial = Get(typeof(T)); }

        /// <summary>Exits the current state and enters T. Safe to call from a state's Enter or
        /// Execute: the state that called it has been exited when this returns.</summary>
        public void ChangeState<T>() where T : State
        {
            State next = Get(typeof(T));
            if (_current != null) _current.Exit();
            _current = next;
            next.Enter();
        }

        public virtual void Start()
        {
            AddStates();
            foreach (State s in _states.ToArray())
            {
                s.machine = this;
                s.Initialize();
            }
            if (_initial != null)
            {
                _current = _initial;
                _initial.Enter();
            }
        }

        public virtual void Update()
        {
            if (_current != null) _current.Execute();
        }

        private State Find(Type type) { return _states.Find(s => s.GetType() == type); }

        private State Get(Type type)
        {
            State s = Find(type);
            if (s == null) throw new InvalidOperationException("State " + type.Name + " was not added to " + GetType().Name);
            return s;
        }
    }
}
