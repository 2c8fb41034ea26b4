// Stand-in for the team's utility library (VALRETRA.Utility, VALRETRA.Utility.Fading): Singleton,
// eased moves of transforms and fades of graphics over game time, run on a hidden object of the
// current scene.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VALRETRA.Utility
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = this as T;
        }
    }

    public static class Easing
    {
        public static float OutCubic(float t) => 1 - (1 - t) * (1 - t) * (1 - t);
    }

    public static class TransformExtensions
    {
        private static readonly Dictionary<Transform, List<Coroutine>> Running = new Dictionary<Transform, List<Coroutine>>();

        /// <summary>
        /// Moves position (World) or localPosition (Self) from where it is to target over duration
        /// seconds, then calls onComplete.
        /// </summary>
        public static Coroutine Interpolate(this Transform transform, Vector3 target, float duration, Space space = Space.World,
            Action onComplete = null, Func<float, float> easing = null)
        {
            Vector3 start = space == Space.Self ? transform.localPosition : transform.position;
            Coroutine move = Tween.Run(duration, t =>
            {
                Vector3 value = Vector3.Lerp(start, target, easing == null ? t : easing(t));
                if (space == Space.Self)
                    transform.localPosition = value;
                else
                    transform.position = value;
            }, onComplete);
            if (!Running.TryGetValue(transform, out List<Coroutine> moves))
                Running[transform] = moves = new List<Coroutine>();
            moves.RemoveAll(m => m.done);
            moves.Add(move);
            return move;
        }

        /// <summary>
        /// Stops the transform's running moves without calling their onComplete.
        /// </summary>
        public static void StopAllInterpolations(this Transform transform)
        {
            if (Running.Remove(transform, out List<Coroutine> moves))
                moves.ForEach(m => m.done = true);
        }
    }

    internal class Tween : MonoBehaviour
    {
        private static Tween _runner;

        /// <summary>
        /// Calls step with the progress 0..1 once a frame for duration seconds, then onComplete.
        /// </summary>
        internal static Coroutine Run(float duration, Action<float> step, Action onComplete)
        {
            if (!_runner)
            {
                var runnerObject = new GameObject("TweenRunner") { hidden = true };
                _runner = runnerObject.AddComponent<Tween>();
            }
            return _runner.StartCoroutine(Progress(duration, step, onComplete));
        }

        private static IEnumerator Progress(float duration, Action<float> step, Action onComplete)
        {
            step(0);
            for (float time = 0; time < duration;)
            {
                yield return null;
                time += Time.deltaTime;
                step(Mathf.Clamp01(time / duration));
            }
            step(1);
            onComplete?.Invoke();
        }
    }
}

namespace VALRETRA.Utility.Fading
{
    public static class GraphicExtensions
    {
        /// <summary>
        /// Fading in activates the object and raises alpha from 0 to 1; fading out lowers it to 0,
        /// then deactivates the object.
        /// </summary>
        public static Coroutine Fade(this Graphic graphic, bool fadeIn, float duration)
        {
            if (fadeIn)
                graphic.gameObject.SetActive(true);
            Color start = graphic.color;
            return Tween.Run(duration, t =>
            {
                Color color = graphic.color;
                color.a = fadeIn ? t : start.a * (1 - t);
                graphic.color = color;
            }, () =>
            {
                if (!fadeIn)
                    graphic.gameObject.SetActive(false);
            });
        }
    }
}
