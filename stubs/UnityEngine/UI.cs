// Stand-in for the Unity engine: the UI components, the button event and scene loading that the
// game's scripts use. Nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        /// <summary>
        /// Calls every listener, as a click does.
        /// </summary>
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        float current;

        /// <summary>
        /// Kept between 0 and 1.
        /// </summary>
        public float value
        {
            get => current;
            set => current = System.Math.Clamp(value, 0f, 1f);
        }
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        static Scene active;

        /// <summary>
        /// Where the host builds the scene that was loaded.
        /// </summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, then builds the scene with that build
        /// index through sceneLoaded.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (GameObject gameObject in GameObject.all.ToArray())
            {
                if (!gameObject.destroyed && gameObject.transform.parent is null && !gameObject.kept)
                {
                    Engine.DestroyNow(gameObject);
                }
            }
            Engine.Compact();
            active = new Scene { buildIndex = sceneBuildIndex };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
