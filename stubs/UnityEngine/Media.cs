// Stand-in for the Unity engine: camera, sprites, animation and sound as state only. Nothing is
// drawn, animated or played: the renderer and the mixer are not rebuilt.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An orthographic camera on a 1920x1080 screen: orthographicSize is half the view's height in
    /// world units, centred on the camera's position.
    /// </summary>
    public class Camera : Behaviour
    {
        const float Width = 1920f;
        const float Height = 1080f;

        public float orthographicSize = 5f;

        /// <summary>
        /// The enabled camera tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Engine.cameras)
                {
                    if (camera.Live && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = Height / 2f / orthographicSize;
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) * pixelsPerUnit + Width / 2f,
                (position.y - eye.y) * pixelsPerUnit + Height / 2f, position.z - eye.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Height;
            Vector3 eye = transform.position;
            return new Vector3((position.x - Width / 2f) * unitsPerPixel + eye.x,
                (position.y - Height / 2f) * unitsPerPixel + eye.y, position.z + eye.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>
    /// A blank placeholder for a sprite asset.
    /// </summary>
    public class Sprite : Object
    {
    }

    /// <summary>
    /// A placeholder for an animator controller asset.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>
    /// Keeps the parameters it is given; a trigger reads back as a set bool.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> parameters = new Dictionary<string, int>();

        public RuntimeAnimatorController runtimeAnimatorController;

        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = 1;
        public bool GetBool(string name) => GetInteger(name) != 0;
        public int GetInteger(string name) => parameters.TryGetValue(name, out int value) ? value : 0;
    }

    public class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip;
        public float volume = 1f;

        public bool isPlaying => playing && clip != null;

        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    /// <summary>
    /// A silent clip with a length.
    /// </summary>
    public class AudioClip : Object
    {
        AudioClip()
        {
        }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }
}
