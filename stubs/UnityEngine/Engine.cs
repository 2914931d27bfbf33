// Stand-in for the Unity engine: the driver, which plays Unity's part in the frame. The host (the
// start, a test) calls Frame to advance one frame of 0.02 s of game time, and plays the input devices
// and the physics engine's detection through Press, Release, SetAxis, Touch and Part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        const double Epsilon = 1e-6;

        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(double at, MonoBehaviour owner, string method)> invokes = new List<(double, MonoBehaviour, string)>();
        internal static readonly List<(double at, Object target)> destroys = new List<(double, Object)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// One frame: Awake and Start of new scripts, the fixed steps that fall due (FixedUpdate, then
        /// rigidbody movement and trigger-stay messages), Update, due Invokes and coroutines, due
        /// destroys; then the frame's key-down and key-up flags clear.
        /// </summary>
        public static void Frame()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.now += Time.deltaTime;
            StartScripts();
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + Epsilon)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                FixedStep();
            }
            foreach (MonoBehaviour script in scripts.ToArray())
            {
                if (script.started && script.Live)
                {
                    Call(script, "Update");
                }
            }
            foreach (var invoke in invokes.FindAll(invoke => invoke.at <= Time.now + Epsilon))
            {
                invokes.Remove(invoke);
                if (invoke.owner != null)
                {
                    Call(invoke.owner, invoke.method);
                }
            }
            foreach (Coroutine coroutine in coroutines.FindAll(coroutine => coroutine.wakeAt <= Time.now + Epsilon))
            {
                Step(coroutine);
            }
            foreach (var destroy in destroys.FindAll(destroy => destroy.at <= Time.now + Epsilon))
            {
                destroys.Remove(destroy);
                DestroyNow(destroy.target);
            }
            Compact();
            Input.down.Clear();
            Input.up.Clear();
        }

        public static void Press(KeyCode key) => Input.down.Add(key);

        public static void Release(KeyCode key) => Input.up.Add(key);

        public static void SetAxis(string axisName, float value) => Input.axes[axisName] = value;

        /// <summary>
        /// Reports that two colliders have come to touch: OnTriggerEnter2D to both objects when either
        /// is a trigger, else OnCollisionEnter2D to both (each also to the object of the rigidbody the
        /// collider belongs to). An ignored pair, a disabled collider or an inactive object gets nothing.
        /// </summary>
        public static void Touch(Collider2D a, Collider2D b)
        {
            if (!Physics2D.Meets(a, b) || Physics2D.Touching(a, b))
            {
                return;
            }
            Physics2D.touching.Add((a, b));
            if (a.isTrigger || b.isTrigger)
            {
                Send(a, "OnTriggerEnter2D", b);
                Send(b, "OnTriggerEnter2D", a);
            }
            else
            {
                Send(a, "OnCollisionEnter2D", new Collision2D(b));
                Send(b, "OnCollisionEnter2D", new Collision2D(a));
            }
        }

        /// <summary>
        /// Reports that two colliders have parted: OnCollisionExit2D to both for a collision pair.
        /// </summary>
        public static void Part(Collider2D a, Collider2D b)
        {
            if (!Physics2D.touching.Remove((a, b)) && !Physics2D.touching.Remove((b, a)))
            {
                return;
            }
            if (!a.isTrigger && !b.isTrigger && Physics2D.Meets(a, b))
            {
                Send(a, "OnCollisionExit2D", new Collision2D(b));
                Send(b, "OnCollisionExit2D", new Collision2D(a));
            }
        }

        static void Send(Collider2D collider, string message, object argument)
        {
            collider.gameObject.SendMessage(message, argument);
            Rigidbody2D body = collider.GetComponentInParent<Rigidbody2D>();
            if (body != null && body.gameObject != collider.gameObject)
            {
                body.gameObject.SendMessage(message, argument);
            }
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour script)
            {
                scripts.Add(script);
            }
            else if (component is Rigidbody2D body)
            {
                bodies.Add(body);
            }
            else if (component is Camera camera)
            {
                cameras.Add(camera);
            }
        }

        /// <summary>
        /// Awake, then Start, for each script of an active object that has not started; again for
        /// scripts whose objects those calls activated, so each starts before its first Update.
        /// </summary>
        static void StartScripts()
        {
            for (List<MonoBehaviour> fresh; (fresh = scripts.FindAll(script => !script.started && script.Live)).Count > 0;)
            {
                foreach (MonoBehaviour script in fresh)
                {
                    if (!script.awoken)
                    {
                        script.awoken = true;
                        Call(script, "Awake");
                    }
                }
                foreach (MonoBehaviour script in fresh)
                {
                    if (script.Live)
                    {
                        script.started = true;
                        Call(script, "Start");
                    }
                }
            }
        }

        static void FixedStep()
        {
            foreach (MonoBehaviour script in scripts.ToArray())
            {
                if (script.started && script.Live)
                {
                    Call(script, "FixedUpdate");
                }
            }
            foreach (Rigidbody2D body in bodies)
            {
                if (!body.destroyed && body.gameObject.ActiveInHierarchy)
                {
                    body.transform.position += (Vector3)body.velocity * Time.fixedDeltaTime;
                }
            }
            foreach ((Collider2D a, Collider2D b) in Physics2D.touching.ToArray())
            {
                if ((a.isTrigger || b.isTrigger) && Physics2D.Meets(a, b))
                {
                    Send(a, "OnTriggerStay2D", b);
                    Send(b, "OnTriggerStay2D", a);
                }
            }
        }

        /// <summary>
        /// Calls a message, public or private, by name. As in Unity, an exception in a script is
        /// logged and the frame goes on.
        /// </summary>
        internal static void Call(MonoBehaviour script, string name, params object[] arguments)
        {
            Type type = script.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(type, name)] = method;
            }
            try
            {
                method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : arguments, null);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Runs a coroutine to its next yield; it ends when stopped, finished, or when its object is
        /// destroyed or inactive.
        /// </summary>
        static void Step(Coroutine coroutine)
        {
            bool goesOn = false;
            try
            {
                goesOn = !coroutine.stopped && coroutine.owner != null && coroutine.owner.gameObject.ActiveInHierarchy
                    && coroutine.routine.MoveNext();
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
            }
            if (goesOn)
            {
                coroutine.wakeAt = Time.now + ((coroutine.routine.Current as WaitForSeconds)?.seconds ?? 0f);
            }
            else
            {
                coroutines.Remove(coroutine);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target == null || target is Transform)
            {
                return;
            }
            if (target is GameObject gameObject)
            {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                MarkDestroyed(gameObject);
            }
            else if (target is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else
            {
                target.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            foreach (Component component in gameObject.components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in gameObject.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        internal static void Compact()
        {
            GameObject.all.RemoveAll(gameObject => gameObject.destroyed);
            scripts.RemoveAll(script => script.destroyed);
            bodies.RemoveAll(body => body.destroyed);
            cameras.RemoveAll(camera => camera.destroyed);
            Physics2D.touching.RemoveAll(pair => pair.a.destroyed || pair.b.destroyed);
            Physics2D.ignored.RemoveWhere(pair => pair.Item1 == null || pair.Item2 == null);
        }
    }
}
