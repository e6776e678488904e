// Stand-in for the Unity engine: the built-in components the scripts touch (colliders, rigidbody, particle
// system, camera, audio, legacy animation, renderer). They hold their values; nothing is simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        [SerializeField] Vector3 m_Velocity;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] float m_Mass = 1f;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = value; } }

        // No physics runs: the force only changes the stored velocity (as an impulse).
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            m_Velocity = m_Velocity + force * (1f / (m_Mass <= 0f ? 1f : m_Mass));
        }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Loop = true;
        bool m_Playing;
        int m_Emitted;

        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool isPlaying { get { return m_Playing; } }
        public bool isStopped { get { return !m_Playing; } }
        public int particleCount { get { return m_Emitted; } }

        public void Emit(int count) { m_Emitted += Math.Max(0, count); }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            m_Playing = true;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = true;
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            m_Playing = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = false;
        }
        public void Pause() { m_Playing = false; }
        public void Clear() { m_Emitted = 0; }
        public void Clear(bool withChildren) { m_Emitted = 0; }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    // An orthographic camera looking along +z: the screen (Screen.width x Screen.height pixels) maps onto a
    // rectangle orthographicSize high (half-height) around the camera's position.
    public class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic = true;
        [SerializeField] float m_OrthographicSize = 1f;
        [SerializeField] float m_NearClipPlane = -10f;
        [SerializeField] float m_FarClipPlane = 10f;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_Depth;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] Color m_BackgroundColor = Color.black;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Depth;

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public bool isOrthoGraphic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }

        // The enabled camera tagged "MainCamera" (else null), as in Unity.
        public static Camera main
        {
            get
            {
                foreach (var o in Engine.FindLive(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public static Camera current { get { return main; } }

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var o in Engine.FindLive(typeof(Camera))) if (((Camera)o).enabled) list.Add((Camera)o);
                return list.ToArray();
            }
        }

        public static int allCamerasCount { get { return allCameras.Length; } }

        float UnitsPerPixel { get { return Screen.height == 0 ? 0f : 2f * m_OrthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(c.x + (p.x - Screen.width * 0.5f) * k, c.y + (p.y - Screen.height * 0.5f) * k, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            float k = UnitsPerPixel;
            if (k == 0f) return Vector3.zero;
            return new Vector3((p.x - c.x) / k + Screen.width * 0.5f, (p.y - c.y) / k + Screen.height * 0.5f, p.z - c.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            return new Vector3(Screen.width == 0 ? 0f : p.x / Screen.width, Screen.height == 0 ? 0f : p.y / Screen.height, p.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }

        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(ViewportToScreenPoint(p)); }

        public Vector3 WorldToViewportPoint(Vector3 p) { return ScreenToViewportPoint(WorldToScreenPoint(p)); }

        public Ray ScreenPointToRay(Vector3 p)
        {
            var origin = ScreenToWorldPoint(new Vector3(p.x, p.y, m_NearClipPlane));
            return new Ray(origin, Vector3.forward);
        }

        public Ray ViewportPointToRay(Vector3 p) { return ScreenPointToRay(ViewportToScreenPoint(p)); }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; }
        public static bool pause { get; set; }
        static AudioListener() { volume = 1f; }
    }

    // Holds its values; "plays" without sound: isPlaying is true from Play until Stop (or the clip's length).
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        bool m_Playing;
        float m_StartTime;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float time { get { return m_Playing ? Time.time - m_StartTime : 0f; } set { } }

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
        public void Play(ulong delay) { Play(); }
        public void Stop() { m_Playing = false; }
        public void Pause() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    // Legacy animation: keeps named clips; Play marks a clip playing for its length (for ever when looping).
    public class Animation : Behaviour
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] List<string> m_ClipNames = new List<string>();
        [SerializeField] WrapMode m_WrapMode = WrapMode.Default;
        [SerializeField] bool m_PlayAutomatically = true;
        AnimationClip m_Playing;
        float m_StartTime;

        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public int GetClipCount() { return m_Clips.Count; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) { Debug.LogError("AddClip: clip is null"); return; }
            int i = m_ClipNames.IndexOf(newName);
            if (i >= 0) { m_Clips[i] = clip; return; }
            m_Clips.Add(clip);
            m_ClipNames.Add(newName);
        }

        public void RemoveClip(string clipName)
        {
            int i = m_ClipNames.IndexOf(clipName);
            if (i < 0) return;
            m_Clips.RemoveAt(i);
            m_ClipNames.RemoveAt(i);
        }

        public AnimationClip GetClip(string name)
        {
            int i = m_ClipNames.IndexOf(name);
            return i < 0 ? null : m_Clips[i];
        }

        public bool isPlaying { get { return IsPlaying(m_Playing); } }

        public bool IsPlaying(string name) { return m_Playing != null && IsPlaying(GetClip(name)) && GetClip(name) == m_Playing; }

        bool IsPlaying(AnimationClip c)
        {
            if (c == null || m_Playing == null || c != m_Playing) return false;
            var mode = c.wrapMode != WrapMode.Default ? c.wrapMode : m_WrapMode;
            if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
            return Time.time - m_StartTime < c.length;
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }

        public bool Play(PlayMode mode)
        {
            if (m_Clip == null) return false;
            m_Playing = m_Clip;
            m_StartTime = Time.time;
            return true;
        }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        public bool Play(string animation, PlayMode mode)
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

        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop() { m_Playing = null; }

        public void Stop(string name)
        {
            if (m_Playing != null && GetClip(name) == m_Playing) m_Playing = null;
        }

        public void Sample() { }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] int m_SortingOrder;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material material { get { return m_Material; } set { m_Material = value; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
        public Material[] materials { get { return m_Material == null ? new Material[0] : new[] { m_Material }; } set { m_Material = value != null && value.Length > 0 ? value[0] : null; } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MeshRenderer : Renderer { }
}
