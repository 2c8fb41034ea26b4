// Not part of Unity: the host side of the stand-in engine. It holds the scene's objects, runs the
// frames (Start, Update, coroutines, LateUpdate, destroys, scene loads) and plays the player's
// part: clicks, pointer presses and releases, and a console that reads them as typed commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static AsyncOperation pendingLoad;
        internal static GameObject pointerTarget;

        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> ToDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool _building;
        private static int _frame;

        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Exceptions thrown by the game's messages and coroutines; each is printed and the frame
        /// goes on, as in Unity.
        /// </summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static void RegisterScene(string name, Action builder) => Scenes[name] = builder;

        /// <summary>
        /// An object outside the scene, as a prefab asset: it gets no messages until instantiated.
        /// </summary>
        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        /// <summary>
        /// Switches now: the old scene's objects are destroyed, the builder runs, then Awake.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                Kill(go);
            Coroutines.Clear();
            ToDestroy.Clear();
            pendingLoad = null;
            pointerTarget = null;
            QuitRequested = false;
            _building = true;
            try
            {
                Scenes[name]();
            }
            finally
            {
                _building = false;
            }
            foreach (GameObject go in objects.ToArray())
                Wake(go, false);
        }

        public static void Frame()
        {
            _frame++;
            Time.realtimeSinceStartup += Time.deltaTime;
            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in live.Where(IsLive))
                Call(b, "Update");
            foreach (Coroutine co in Coroutines.ToArray().Where(co => co.frameStarted != _frame))
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                    co.done = true;
                Step(co);
            }
            Coroutines.RemoveAll(co => co.done);
            foreach (MonoBehaviour b in Live())
                Call(b, "LateUpdate");
            Input.mouseUp = false;
            foreach (Object o in ToDestroy.ToArray())
            {
                if (o is GameObject go)
                {
                    go.transform.SetParent(null);
                    Kill(go);
                }
                else if (o is Component c && c.gameObject.components.Remove(c))
                    c.destroyed = true;
            }
            ToDestroy.Clear();
            if (pendingLoad != null && pendingLoad.allowSceneActivation)
            {
                AsyncOperation load = pendingLoad;
                LoadScene(load.scene);
                load.isDone = true;
            }
        }

        public static void Run(float seconds)
        {
            for (int i = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime)); i > 0 && !QuitRequested; i--)
                Frame();
        }

        public static bool Click(string name)
        {
            Button button = FindActive(name)?.GetComponent<Button>();
            if (button == null || !button.enabled)
                return Fail("no active button named " + name);
            button.onClick.Invoke();
            return true;
        }

        /// <summary>
        /// The first IPointerDownHandler on the object or its parents gets the press.
        /// </summary>
        public static bool Down(string name)
        {
            GameObject target = FindActive(name);
            if (target == null)
                return Fail("no active object named " + name);
            Input.mousePosition = target.transform.position;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                IPointerDownHandler handler = t.GetComponent<IPointerDownHandler>();
                if (handler != null)
                {
                    handler.OnPointerDown(new PointerEventData(EventSystem.current) { position = Input.mousePosition });
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// The mouse button goes up over the object in the next frame.
        /// </summary>
        public static bool Up(string name)
        {
            GameObject target = FindActive(name);
            if (target == null)
                return Fail("no active object named " + name);
            pointerTarget = target;
            Input.mousePosition = target.transform.position;
            Input.mouseUp = true;
            return true;
        }

        /// <summary>
        /// Every active object, indented under its parent, with its text, sprite, button, last
        /// animator trigger and local position.
        /// </summary>
        public static string Look()
        {
            var text = new StringBuilder();
            foreach (GameObject root in objects.Where(g => g.transform.parent == null && g.activeInHierarchy && !g.hidden))
                Describe(root, 0, text);
            return text.ToString();
        }

        /// <summary>
        /// Loads the first scene, then runs one command a line (look, wait S, click NAME,
        /// down NAME, up NAME, quit) and at least one frame after each, until quit or the end of
        /// the input.
        /// </summary>
        public static void RunConsole(string firstScene, TextReader input)
        {
            LoadScene(firstScene);
            Frame();
            string line;
            while (!QuitRequested && (line = input.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 2);
                string argument = words.Length > 1 ? words[1].Trim() : "";
                switch (words[0])
                {
                    case "look":
                        Console.Write(Look());
                        break;
                    case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                        Run(seconds - Time.deltaTime);
                        break;
                    case "click":
                        Click(argument);
                        break;
                    case "down":
                        Down(argument);
                        break;
                    case "up":
                        Up(argument);
                        break;
                    case "quit":
                        return;
                    default:
                        Fail("unknown command: " + line.Trim() + " (look, wait S, click NAME, down NAME, up NAME, quit)");
                        break;
                }
                Frame();
            }
        }

        internal static GameObject FindActive(string name) =>
            objects.FirstOrDefault(g => g.name == name && !g.hidden && g.activeInHierarchy);

        internal static void Destroy(Object o) => ToDestroy.Add(o);

        /// <summary>
        /// Awake for the object's components (and its children's) that are active and not yet
        /// awake; waits until the scene is built.
        /// </summary>
        internal static void Wake(GameObject go, bool withChildren)
        {
            if (_building || go.destroyed || !go.activeInHierarchy)
                return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToArray())
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (withChildren)
                foreach (Transform child in go.transform.children.ToArray())
                    Wake(child.gameObject, true);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, frameStarted = _frame };
            co.stack.Push(routine);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>
        /// A copy of the object and its children and components; references inside the copied
        /// hierarchy point at the copies.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component))
                foreach (FieldInfo f in Serializer.AllFields(pair.Key.GetType()).Where(f => !f.IsNotSerialized && !f.IsInitOnly))
                    f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            copy.transform.SetParent(parent, false);
            Wake(copy, true);
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { active = original.active };
            copy.components.Clear();
            map[original] = copy;
            foreach (Component c in original.components)
            {
                var component = (Component)Activator.CreateInstance(c.GetType());
                component.gameObject = copy;
                copy.components.Add(component);
                map[c] = component;
            }
            foreach (Transform child in original.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Object[] array)
            {
                var copy = (Object[])array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy[i] = (Object)Remap(copy[i], map);
                return copy;
            }
            return value;
        }

        private static List<MonoBehaviour> Live() => objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awoken && IsLive(b)).ToList();

        private static bool IsLive(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        private static void Call(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            if (!Methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, Serializer.Declared, null, Type.EmptyTypes, null);
                Methods[(type, message)] = method;
            }
            try
            {
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        /// <summary>
        /// Runs the routine to its next yield: a nested routine runs at once, a Coroutine or a
        /// scene load holds it until done, anything else until the next frame.
        /// </summary>
        private static void Step(Coroutine co)
        {
            try
            {
                while (!co.done)
                {
                    IEnumerator top = co.stack.Peek();
                    if (!top.MoveNext())
                    {
                        co.stack.Pop();
                        co.done = co.stack.Count == 0;
                        continue;
                    }
                    switch (top.Current)
                    {
                        case IEnumerator nested:
                            co.stack.Push(nested);
                            break;
                        case Coroutine other:
                            co.stack.Push(new WaitUntil(() => other.done));
                            break;
                        case AsyncOperation load:
                            co.stack.Push(new WaitUntil(() => load.isDone));
                            break;
                        default:
                            return;
                    }
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Report(e);
            }
        }

        private static void Kill(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            go.components.ForEach(c => c.destroyed = true);
            foreach (Transform child in go.transform.children.ToArray())
                Kill(child.gameObject);
        }

        private static void Report(Exception e)
        {
            Errors.Add(e);
            Console.WriteLine(e);
        }

        private static bool Fail(string message)
        {
            Console.WriteLine(message);
            return false;
        }

        private static void Describe(GameObject go, int depth, StringBuilder text)
        {
            if (!go.activeSelf)
                return;
            text.Append(' ', depth * 2).Append(go.name);
            if (go.GetComponent<TMP_Text>() is TMP_Text label)
                text.Append($" \"{label.text}\"");
            if (go.GetComponent<Image>()?.sprite is Sprite sprite)
                text.Append($" <{sprite.name}>");
            if (go.GetComponent<Button>() != null)
                text.Append(" [button]");
            if (go.GetComponent<Animator>()?.lastTrigger is string trigger)
                text.Append($" ({trigger})");
            Vector3 p = go.transform.localPosition;
            if (p.x != 0 || p.y != 0 || p.z != 0)
                text.Append(" at " + p);
            text.AppendLine();
            foreach (Transform child in go.transform.children)
                Describe(child.gameObject, depth + 1, text);
        }
    }
}
