// Stand-in for Unity's player loop: Awake/Start/Update, coroutines, deferred Destroy and game time.
// Not a Unity API: the start program calls Boot, Frame and Quit where Unity's player would act.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> waiting = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static int frameCount { get; private set; }
        /// <summary>
        /// Game time advances exactly 1/60 second per Frame call, however long a frame really
        /// takes, whereas Unity's clock follows real elapsed time.
        /// </summary>
        public static double time => frameCount / 60.0;
        /// <summary>True while some coroutine has not ended.</summary>
        public static bool Busy => waiting.Count > 0;

        /// <summary>Starts afresh, as a new player process would: no objects, time 0, PlayerPrefs read again.</summary>
        public static void Boot()
        {
            behaviours.Clear();
            waiting.Clear();
            destroyQueue.Clear();
            frameCount = 0;
            PlayerPrefs.store = null;
        }

        /// <summary>Quitting the player saves PlayerPrefs, as Unity does.</summary>
        public static void Quit() => PlayerPrefs.Save();

        /// <summary>One frame: Start for new behaviours, Update, coroutines, then the frame's Destroy calls.</summary>
        public static void Frame()
        {
            frameCount++;
            foreach (var behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.gameObject.activeInHierarchy) Send(behaviour, "Update");
            }
            var resuming = waiting;
            waiting = new List<Coroutine>();
            foreach (var routine in resuming)
            {
                if (routine.Ready) routine.Run();
                if (!routine.done) waiting.Add(routine);
            }
            foreach (var obj in destroyQueue.ToArray()) DestroyNow(obj);
            destroyQueue.Clear();
        }

        internal static void Awake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.awoken)
            {
                behaviour.awoken = true;
                behaviours.Add(behaviour);
                Send(behaviour, "Awake");
            }
        }

        /// <summary>
        /// The coroutine is not tied to the behaviour that started it, so it keeps running after
        /// that object is deactivated or destroyed; Unity stops coroutines in both cases.
        /// </summary>
        internal static Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            coroutine.Run();
            if (!coroutine.done) waiting.Add(coroutine);
            return coroutine;
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[key] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                gameObject.transform.Detach();
                MarkDestroyed(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                behaviours.Remove(component as MonoBehaviour);
            }
        }

        static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            gameObject.transform.destroyed = true;
            foreach (var component in gameObject.components)
            {
                component.destroyed = true;
                behaviours.Remove(component as MonoBehaviour);
            }
            foreach (Transform child in gameObject.transform) MarkDestroyed(child.gameObject);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// A running routine. A yielded IEnumerator runs nested at once and the routine goes on when it
    /// ends; a yielded Coroutine is waited for; null waits a frame; WaitForSeconds waits game time.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Coroutine awaited;
        double until;
        internal bool done;

        internal Coroutine(IEnumerator routine) { stack.Push(routine); }

        internal bool Ready => awaited == null ? Engine.time >= until : awaited.done;

        internal void Run()
        {
            awaited = null;
            until = 0;
            try
            {
                while (stack.Count > 0)
                {
                    var top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    switch (top.Current)
                    {
                        case IEnumerator nested:
                            stack.Push(nested);
                            continue;
                        case Coroutine other:
                            if (other.done) continue;
                            awaited = other;
                            return;
                        case WaitForSeconds wait:
                            until = Engine.time + wait.seconds;
                            return;
                        default:
                            return;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                stack.Clear();
            }
            done = true;
        }
    }
}
