// A small stand-in for the DOTween library (namespace DG.Tweening), run by the engine stand-in's
// frame loop (Engine calls DOTween.Tick once per frame), written for this project; not DOTween's
// code. It holds only what the game's scripts use: tweens, sequences, loops, a few eases and the
// shortcuts in ShortcutExtensions.cs.
//
// Timing rules: a tween plays at once when made, unless a sequence takes it; it reads its start
// value on the first Tick that runs it. Every Tick, the first included, moves time on by dt. On
// reaching its end a tween sets the exact end value and then calls OnComplete (once, after all
// loops). A duration of 0 or less completes on the first Tick, whatever the loops. A tween whose
// target was destroyed is killed without a callback, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, InOutSine, OutCubic, InOutCirc, OutBounce
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum PathType { Linear }
    public enum PathMode { Full3D, Sidescroller2D }
    public enum RotateMode { Fast, LocalAxisAdd }

    public abstract class Tween
    {
        /// <summary>Slack in seconds for reaching an end or a position, so float sums of frame times count.</summary>
        internal const float Eps = 1e-4f;

        internal float duration;            // one loop, in seconds
        internal int loops = 1;             // -1: forever
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.Unset;
        internal TweenCallback onComplete;
        internal Sequence sequence;         // the sequence that drives this tween, if any
        internal bool killed;               // killed or completed: it never runs again
        private float _elapsed;             // time since it began, when it plays on its own

        internal Tween() { DOTween.Add(this); }

        /// <summary>Stops the tween; with complete set it first jumps to the end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Finish();
            else Stop();
        }

        /// <summary>Length of all loops; infinite for endless loops.</summary>
        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1); } }

        internal void Advance(float dt)
        {
            _elapsed += dt;
            Goto(_elapsed);
        }

        /// <summary>Shows the state at t seconds after the start; completes when t reaches the end.</summary>
        internal abstract void Goto(float t);
        /// <summary>Jumps to the end and completes.</summary>
        internal abstract void Finish();
        /// <summary>Kills without a callback.</summary>
        internal virtual void Stop() { killed = true; }

        internal void Complete()
        {
            killed = true;
            DOTween.Call(onComplete);
        }
    }

    /// <summary>One value going from the value found at its start to an end value.</summary>
    public class Tweener : Tween
    {
        private readonly UnityEngine.Object _target;
        private readonly Action _setup;           // reads the start value
        private readonly Action<float> _apply;    // 0 is the start value, 1 the end value (more with Incremental loops)
        private bool _started;

        internal Tweener(UnityEngine.Object target, float duration, Action setup, Action<float> apply)
        {
            _target = target;
            this.duration = duration;
            _setup = setup;
            _apply = apply;
        }

        /// <summary>False, after killing the tween quietly, once its target is destroyed.</summary>
        private bool Ready()
        {
            if (killed) return false;
            if (_target == null) { Stop(); return false; }
            if (!_started) { _started = true; _setup(); }
            return true;
        }

        internal override void Goto(float t)
        {
            if (!Ready()) return;
            if (duration <= 0 || t >= FullDuration - Eps) { Finish(); return; }
            float loopsDone = (float)Math.Floor(t / duration);
            Render((int)loopsDone, t / duration - loopsDone);
        }

        internal override void Finish()
        {
            if (!Ready()) return;
            Render(loops > 1 ? loops - 1 : 0, 1f);
            Complete();
        }

        /// <summary>Applies the value at fraction f of loop number loop.</summary>
        private void Render(int loop, float f)
        {
            float p;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = EaseCurve.Evaluate(ease, 1f - f);
            else if (loopType == LoopType.Incremental) p = loop + EaseCurve.Evaluate(ease, f);
            else p = EaseCurve.Evaluate(ease, f);
            _apply(p);
        }
    }

    /// <summary>Tweens and callbacks placed on a timeline of their own; it drives the tweens inside it.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Item> _items = new List<Item>();   // kept in position order
        private float _lastAt;                                   // where Join puts a tween

        internal Sequence() { }

        internal void Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                if (tween.sequence != null) throw new InvalidOperationException("A tween can be in one sequence only.");
                tween.sequence = this;
                DOTween.Remove(tween);
                duration = Math.Max(duration, at + tween.FullDuration);
            }
            else duration = Math.Max(duration, at);
            int i = _items.Count;
            while (i > 0 && _items[i - 1].at > at) i--;
            _items.Insert(i, new Item { at = at, tween = tween, callback = callback });
        }

        internal void AddInterval(float interval)
        {
            _lastAt = duration;
            duration += interval;
        }

        internal void SetJoinPoint(float at) { _lastAt = at; }
        internal float JoinPoint { get { return _lastAt; } }

        /// <summary>Runs, in position order, every item whose start t has reached; a callback or a
        /// tween that kills the sequence stops the walk.</summary>
        internal override void Goto(float t)
        {
            if (killed) return;
            foreach (Item item in _items.ToList())
            {
                if (killed) return;
                if (item.done) continue;
                if (t < item.at - Eps) break;
                if (item.tween == null)
                {
                    item.done = true;
                    DOTween.Call(item.callback);
                }
                else
                {
                    item.tween.Goto(Math.Max(0f, t - item.at));
                    if (item.tween.killed) item.done = true;
                }
            }
            if (!killed && t >= duration - Eps) Complete();
        }

        internal override void Finish() { Goto(duration); }

        internal override void Stop()
        {
            killed = true;
            foreach (Item item in _items) if (item.tween != null) item.tween.Stop();
        }
    }

    /// <summary>Settings to give several tweens with SetAs.</summary>
    public class TweenParams
    {
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.Unset;

        public TweenParams SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public TweenParams SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        /// <summary>loops -1 plays forever. Sequences here play once only.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t is Sequence && loops != 1) throw new NotSupportedException("The DOTween stand-in does not loop sequences.");
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>Copies the loops, loop type and ease.</summary>
        public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
        {
            t.SetLoops(tweenParams.loops, tweenParams.loopType);
            t.ease = tweenParams.ease;
            return t;
        }

        /// <summary>Adds the tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t) { return Insert(s, s.duration, t); }

        /// <summary>Adds the tween where the last tween or interval added starts.</summary>
        public static Sequence Join(this Sequence s, Tween t) { return Insert(s, s.JoinPoint, t); }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.SetJoinPoint(atPosition);
            s.Add(atPosition, t, null);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return InsertCallback(s, s.duration, callback); }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.Add(atPosition, null, callback);
            return s;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _playing = new List<Tween>();

        /// <summary>A new empty sequence, playing from the next Tick.</summary>
        public static Sequence Sequence() { return new Sequence(); }

        internal static void Add(Tween t) { _playing.Add(t); }
        internal static void Remove(Tween t) { _playing.Remove(t); }

        /// <summary>Moves every playing tween on by dt. Tweens made during the Tick start on the next one.</summary>
        internal static void Tick(float dt)
        {
            foreach (Tween t in _playing.ToList())
            {
                if (t.killed || t.sequence != null) continue;
                try { t.Advance(dt); }
                catch (Exception e)
                {
                    t.Stop();
                    Debug.LogException(e);
                }
            }
            _playing.RemoveAll(t => t.killed || t.sequence != null);
        }

        /// <summary>Kills every tween without callbacks.</summary>
        internal static void KillAllTweens()
        {
            foreach (Tween t in _playing.ToList()) t.Stop();
            _playing.Clear();
        }

        /// <summary>Runs a callback; what it throws is logged, as the engine does for scripts.</summary>
        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    internal static class EaseCurve
    {
        /// <summary>The eased fraction: 0 at 0 and exactly 1 at 1. Unset is DOTween's default, OutQuad.</summary>
        public static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            double x = t;
            switch (ease)
            {
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * x) - 1) / 2);
                case Ease.Unset: return (float)(1 - (1 - x) * (1 - x));
                case Ease.OutCubic: return (float)(1 - Math.Pow(1 - x, 3));
                case Ease.InOutCirc:
                    return (float)(x < 0.5 ? (1 - Math.Sqrt(1 - 4 * x * x)) / 2 : (Math.Sqrt(1 - Math.Pow(2 - 2 * x, 2)) + 1) / 2);
                case Ease.OutBounce: return (float)OutBounce(x);
                default: return t;
            }
        }

        private static double OutBounce(double x)
        {
            const double n = 7.5625, d = 2.75;
            if (x < 1 / d) return n * x * x;
            if (x < 2 / d) { x -= 1.5 / d; return n * x * x + 0.75; }
            if (x < 2.5 / d) { x -= 2.25 / d; return n * x * x + 0.9375; }
            x -= 2.625 / d;
            return n * x * x + 0.984375;
        }
    }
}
