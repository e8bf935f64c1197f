// Stand-in for the Unity engine's player loop: scenes, frames, messages and destroys, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static bool loading;
        internal static int prefabBuild, pendingLevel = -1;
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        public static bool QuitRequested { get; private set; }

        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        public static void LoadScene(string name)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i < 0) throw new ArgumentException("No scene registered as " + name);
            Load(i);
        }

        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            float dt = Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += dt;
            Time.timeSinceLevelLoad += dt;
            Input.NextFrame();
            // FixedUpdate runs once per step with the whole scaled delta, and not at all when that
            // delta is zero, whereas Unity runs it zero or more times per frame at a fixed
            // timestep.
            if (dt > 0)
            {
                Phase("FixedUpdate");
                Physics.Step(dt);
            }
            Phase("Update");
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.Ready) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
            Phase("LateUpdate");
            for (int n = 0; n < 100; n++)
            {
                var due = destroys.Where(d => d.time <= Time.time).ToList();
                if (due.Count == 0) break;
                destroys.RemoveAll(due.Contains);
                foreach (var d in due) DestroyNow(d.obj);
            }
            if (pendingLevel >= 0) Load(pendingLevel);
        }

        public static void Run(float seconds, float step = 0.02f)
        {
            for (int i = (int)Math.Ceiling(seconds / step - 1e-4); i > 0; i--) Step(step);
        }

        public static void Quit()
        {
            QuitRequested = true;
            foreach (var b in Behaviours()) Send(b, "OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void Pause(bool paused)
        {
            foreach (var b in Behaviours()) Send(b, "OnApplicationPause", paused);
        }

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(g => g && g.activeInHierarchy).SelectMany(g => g.comps.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList();

        static void Phase(string message)
        {
            foreach (var b in Behaviours())
            {
                if (!b || !b.en || !b.gameObject.activeInHierarchy) continue;
                if (!b.started)
                {
                    b.started = true;
                    Send(b, "Start", null);
                    if (!b || !b.en || !b.gameObject.activeInHierarchy) continue;
                }
                Send(b, message, null);
            }
        }

        internal static void Load(int index)
        {
            pendingLevel = -1;
            foreach (var g in objects.ToList())
                if (g && g.transform.par == null && !g.keep) DestroyNow(g);
            destroys.RemoveAll(d => !d.obj);
            Application.loadedLevel = index;
            Application.loadedLevelName = scenes[index].name;
            Time.timeSinceLevelLoad = 0;
            loading = true;
            try { scenes[index].build(); }
            finally { loading = false; }
            foreach (var g in objects.ToList())
                foreach (var c in g.comps.ToList())
                    if (c && !c.awoken && g.activeInHierarchy) Wake(c);
        }

        internal static void Wake(Component c)
        {
            c.awoken = true;
            if (c is not MonoBehaviour b) return;
            Send(b, "Awake", null);
            if (b && b.en && b.gameObject.activeInHierarchy) Send(b, "OnEnable", null);
        }

        // Runs OnEnable/OnDisable (and a first Awake) down a hierarchy whose active state changed.
        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (was == now || g.prefab || loading) return;
            foreach (var c in g.comps.ToList())
            {
                if (!c || c.gameObject.activeInHierarchy != now) continue;
                if (now && !c.awoken) Wake(c);
                else if (c is MonoBehaviour b && b.awoken)
                {
                    if (!now) foreach (var k in coroutines) if (k.owner == b) k.done = true;
                    if (b.en) Send(b, now ? "OnEnable" : "OnDisable", null);
                }
            }
            foreach (var k in g.transform.kids.ToList())
                if (k.gameObject.selfActive) ActiveChanged(k.gameObject, was);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                foreach (var k in g.transform.kids.ToList()) DestroyNow(k.gameObject);
                bool active = g.activeInHierarchy;
                foreach (var c in g.comps.ToList()) Kill(c, active);
                g.destroyed = true;
                objects.Remove(g);
                g.transform.par?.kids.Remove(g.transform);
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of " + c.name); return; }
                Kill(c, c.gameObject.activeInHierarchy);
                c.gameObject.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Kill(Component c, bool active)
        {
            if (c is MonoBehaviour b && b.awoken)
            {
                if (active && b.en) Send(b, "OnDisable", null);
                Send(b, "OnDestroy", null);
                foreach (var k in coroutines) if (k.owner == b) k.done = true;
            }
            c.destroyed = true;
        }

        static MethodInfo Method(Type type, string name, bool withArg)
        {
            if (methods.TryGetValue((type, name, withArg), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1).ToList();
                m = found.FirstOrDefault(x => x.GetParameters().Length == (withArg ? 1 : 0)) ?? (withArg ? found.FirstOrDefault() : null);
            }
            return methods[(type, name, withArg)] = m;
        }

        // Calls a message on a behaviour by reflection, private ones included; false when it has none.
        internal static bool Send(MonoBehaviour target, string name, object arg)
        {
            var m = Method(target.GetType(), name, arg != null);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                if (arg != null && !pt.IsInstanceOfType(arg)) { Debug.LogError(name + " cannot take a " + arg.GetType().Name); return true; }
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                if (m.Invoke(target, args) is IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
    }
}
