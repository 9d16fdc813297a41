// A small stand-in for the DOTween library's shortcut methods, run by the engine stand-in's frame
// loop, written for this project; not DOTween's code. Each shortcut makes a Tweener on one target
// that reads its start value when it first runs (see DOTween.cs). Paths are always straight lines.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // p is 0 at the start and 1 at the end; 1 gives the end value exactly.
        private static float L(float a, float b, float p) { return p == 1f ? b : a + (b - a) * p; }
        private static Color L(Color a, Color b, float p) { return p == 1f ? b : Color.LerpUnclamped(a, b, p); }
        private static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.localPosition.y, p =>
            {
                Vector3 v = target.localPosition;
                v.y = Snap(L(from, endValue, p), snapping);
                target.localPosition = v;
            });
        }

        /// <summary>Turns the world rotation to Quaternion.Euler(endValue): the short way with Fast,
        /// or by endValue about local axes.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = Quaternion.identity, to = Quaternion.Euler(endValue);
            return new Tweener(target, duration, () => { from = target.rotation; }, p =>
            {
                switch (mode)
                {
                    case RotateMode.LocalAxisAdd: target.rotation = from * Quaternion.Euler(endValue * p); break;
                    default: target.rotation = p == 1f ? to : Quaternion.SlerpUnclamped(from, to, p); break;
                }
            });
        }

        /// <summary>Adds the rotation a bit each frame, so that several such tweens can run together:
        /// about local axes with LocalAxisAdd, about world axes otherwise.</summary>
        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            float applied = 0f;
            return new Tweener(target, duration, () => applied = 0f, p =>
            {
                Quaternion step = Quaternion.Euler(byValue * (p - applied));
                applied = p;
                if (mode == RotateMode.LocalAxisAdd) target.localRotation = target.localRotation * step;
                else target.rotation = step * target.rotation;
            });
        }

        /// <summary>Moves localPosition from where it is through the points in order, in straight
        /// lines at an even speed along the whole length.</summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Vector3[] points = null;
            float[] lengths = null;     // length of the path up to each point
            return new Tweener(target, duration, () =>
            {
                points = new Vector3[path.Length + 1];
                points[0] = target.localPosition;
                Array.Copy(path, 0, points, 1, path.Length);
                lengths = new float[points.Length];
                for (int i = 1; i < points.Length; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
            }, p =>
            {
                // Incremental loops start each lap where the last one ended.
                int lap = (int)Math.Floor(p);
                float f = p - lap;
                if (f == 0f && lap > 0) { lap--; f = 1f; }
                Vector3 first = points[0], last = points[points.Length - 1];
                target.localPosition = lap == 0 ? PointAt(points, lengths, f) : PointAt(points, lengths, f) + (last - first) * lap;
            });
        }

        private static Vector3 PointAt(Vector3[] points, float[] lengths, float f)
        {
            float total = lengths[lengths.Length - 1];
            if (f >= 1f || total <= 0f) return points[points.Length - 1];
            float d = Math.Max(0f, f) * total;
            int i = 1;
            while (i < points.Length - 1 && lengths[i] < d) i++;
            float segment = lengths[i] - lengths[i - 1];
            return segment <= 0f ? points[i] : Vector3.LerpUnclamped(points[i - 1], points[i], (d - lengths[i - 1]) / segment);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color from = Color.clear;
            return new Tweener(target, duration, () => from = target.color, p => target.color = L(from, endValue, p));
        }

        /// <summary>Tweens the alpha only.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.color.a, p =>
            {
                Color c = target.color;
                c.a = L(from, endValue, p);
                target.color = c;
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.anchoredPosition.y, p =>
            {
                Vector2 v = target.anchoredPosition;
                v.y = Snap(L(from, endValue, p), snapping);
                target.anchoredPosition = v;
            });
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.orthographicSize, p => target.orthographicSize = L(from, endValue, p));
        }
    }
}
