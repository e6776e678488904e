// Stand-in for the Unity engine: the built-in components the scripts touch (colliders, rigidbody, particle
// system, camera, audio, legacy animation). They hold their values; nothing is simulated or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
    }

    // No physics runs: a force changes nothing.
    public class Rigidbody : Component
    {
        public void AddForce(Vector3 force) { }
    }

    // Nothing is emitted or drawn.
    public class ParticleSystem : Component
    {
        public void Emit(int count) { }
        public void Play(bool withChildren) { }
        public void Stop() { }
    }

    // An orthographic camera looking along +z: the screen (Screen.width x Screen.height pixels) maps onto a
    // rectangle orthographicSize high (half-height) around the camera's position.
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 1f;
        [SerializeField] float m_NearClipPlane = -10f;

        float UnitsPerPixel { get { return Screen.height == 0 ? 0f : 2f * m_OrthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(c.x + (p.x - Screen.width * 0.5f) * k, c.y + (p.y - Screen.height * 0.5f) * k, c.z + p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            return new Vector3(Screen.width == 0 ? 0f : p.x / Screen.width, Screen.height == 0 ? 0f : p.y / Screen.height, p.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }

        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(ViewportToScreenPoint(p)); }

        public Ray ScreenPointToRay(Vector3 p)
        {
            var origin = ScreenToWorldPoint(new Vector3(p.x, p.y, m_NearClipPlane));
            return new Ray(origin, Vector3.forward);
        }
    }

    public class AudioListener : Behaviour { }

    // Holds its values; "plays" without sound: isPlaying is true from Play until Stop (or the clip's length).
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        bool m_Playing;
        float m_StartTime;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Clip == null) return false;
                if (m_Loop || m_Clip.length <= 0f) return true;
                return Time.time - m_StartTime < m_Clip.length;
            }
        }

        public void Play() { m_Playing = true; m_StartTime = Time.time; }
        public void Stop() { m_Playing = false; }

        // As Unity: a "One shot audio" object plays the clip there and is destroyed after the clip's length.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return; // a clip that was never loaded plays nothing
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip.length);
        }
    }

    public enum WrapMode { Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    // Legacy animation: keeps named clips; Play marks a clip playing for its length (for ever when looping).
    public class Animation : Behaviour
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] List<string> m_ClipNames = new List<string>();
        [SerializeField] WrapMode m_WrapMode = WrapMode.Default;
        AnimationClip m_Playing;
        float m_StartTime;

        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) { Debug.LogError("AddClip: clip is null"); return; }
            int i = m_ClipNames.IndexOf(newName);
            if (i >= 0) { m_Clips[i] = clip; return; }
            m_Clips.Add(clip);
            m_ClipNames.Add(newName);
        }

        public AnimationClip GetClip(string name)
        {
            int i = m_ClipNames.IndexOf(name);
            return i < 0 ? null : m_Clips[i];
        }

        public bool isPlaying { get { return IsPlaying(m_Playing); } }

        bool IsPlaying(AnimationClip c)
        {
            if (c == null || m_Playing == null || c != m_Playing) return false;
            var mode = c.wrapMode != WrapMode.Default ? c.wrapMode : m_WrapMode;
            if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
            return Time.time - m_StartTime < c.length;
        }

        public bool Play()
        {
            if (m_Clip == null) return false;
            m_Playing = m_Clip;
            m_StartTime = Time.time;
            return true;
        }

        public bool Play(string animation)
        {
            var c = GetClip(animation);
            if (c == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_Playing = c;
            m_StartTime = Time.time;
            return true;
        }

        public void Stop(string name)
        {
            if (m_Playing != null && GetClip(name) == m_Playing) m_Playing = null;
        }
    }
}
