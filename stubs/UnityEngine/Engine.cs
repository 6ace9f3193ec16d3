// Stand-in for the Unity engine's player loop. Engine is not a Unity API: it is the small driver
// that a host needs to run the scripts (Reset, RunFrame, KeyUp, QuitRequested, LevelLoaded).
// A frame runs Start once before the first Update, then Update, coroutines, LateUpdate, the
// destroys asked for during the frame, and the level load asked for during it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_destroyQueue = new List<Object>();
        internal static float s_time;
        internal static int s_frame;
        internal static KeyCode s_keyUp;
        internal static string s_levelToLoad;
        internal static bool s_quit;
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        // Raised after a level has loaded, so that the host builds that level's objects.
        public static event Action<string> LevelLoaded;

        public static bool QuitRequested
        {
            get { return s_quit; }
        }

        // Destroys every object and starts over with its data under a_persistentDataPath.
        public static void Reset(string a_persistentDataPath)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go)
                {
                    go.DestroyNow();
                }
            }
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            LevelLoaded = null;
            s_time = 0f;
            s_keyUp = KeyCode.None;
            s_levelToLoad = null;
            s_quit = false;
            Directory.CreateDirectory(a_persistentDataPath);
            Application.persistentDataPath = a_persistentDataPath;
            Application.loadedLevelName = string.Empty;
            Application.platform = RuntimePlatform.LinuxPlayer;
            PlayerPrefs.Load();
        }

        // The key that comes up during the next frame.
        public static void KeyUp(KeyCode a_key)
        {
            s_keyUp = a_key;
        }

        public static void RunFrame(float a_deltaTime)
        {
            s_time += a_deltaTime;
            s_frame++;
            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                if (Runs(behaviour) && !behaviour.m_started)
                {
                    behaviour.m_started = true;
                    Send(behaviour, "Start");
                }
            }
            SendToAll("Update");
            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                coroutine.Step();
            }
            s_coroutines.RemoveAll(a_coroutine => a_coroutine.m_done);
            SendToAll("LateUpdate");
            foreach (Object obj in s_destroyQueue.ToArray())
            {
                Object.DestroyImmediate(obj);
            }
            s_destroyQueue.Clear();
            s_keyUp = KeyCode.None;

            if (s_levelToLoad != null)
            {
                string level = s_levelToLoad;
                s_levelToLoad = null;
                foreach (GameObject go in s_objects.ToArray())
                {
                    if (go && !go.m_keepOnLoad && go.transform.parent == null)
                    {
                        go.DestroyNow();
                    }
                }
                Application.loadedLevelName = level;
                if (LevelLoaded != null)
                {
                    LevelLoaded(level);
                }
            }
        }

        private static bool Runs(MonoBehaviour a_behaviour)
        {
            return a_behaviour && a_behaviour.enabled && a_behaviour.gameObject.activeInHierarchy;
        }

        private static void SendToAll(string a_message)
        {
            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                if (Runs(behaviour) && behaviour.m_started)
                {
                    Send(behaviour, a_message);
                }
            }
        }

        // Calls a message method by name, public or not, as Unity does; an exception is logged.
        internal static void Send(MonoBehaviour a_behaviour, string a_message)
        {
            string key = a_behaviour.GetType().FullName + "." + a_message;
            MethodInfo method;
            if (!s_methods.TryGetValue(key, out method))
            {
                for (Type type = a_behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(a_message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_methods[key] = method;
            }
            try
            {
                if (method != null)
                {
                    method.Invoke(a_behaviour, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float a_seconds)
        {
            m_seconds = a_seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour m_owner;
        private readonly IEnumerator m_routine;
        private object m_wait;
        private float m_resumeTime;
        private int m_frame = -1;
        internal bool m_done;

        internal Coroutine(MonoBehaviour a_owner, IEnumerator a_routine)
        {
            m_owner = a_owner;
            m_routine = a_routine;
        }

        // Runs the routine on to its next yield once what it waits for is over, at most once a
        // frame; it stops for good with its object.
        internal void Step()
        {
            if (m_done || m_frame == Engine.s_frame)
            {
                return;
            }
            if (!m_owner || !m_owner.gameObject.activeInHierarchy)
            {
                m_done = true;
                return;
            }
            if ((m_wait is WaitForSeconds && Engine.s_time < m_resumeTime) || (m_wait is WWW && !((WWW)m_wait).isDone))
            {
                return;
            }
            m_frame = Engine.s_frame;
            try
            {
                m_done = !m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                m_done = true;
            }
            m_wait = m_done ? null : m_routine.Current;
            if (m_wait is WaitForSeconds)
            {
                m_resumeTime = Engine.s_time + ((WaitForSeconds)m_wait).m_seconds;
            }
        }
    }
}
