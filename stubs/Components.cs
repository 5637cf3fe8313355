// Stand-in for Unity's camera, rendering, sound and animation components (UnityEngine: Camera,
// LineRenderer, Material, Shader, SpriteRenderer, Sprite, Gizmos, AudioSource, Animator). Unity is not
// served by any registry and nothing is drawn or heard: each keeps the state that the game sets, to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Screen units are world units from the camera's position; the camera looks along +z.</summary>
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + position;
    }

    public class LineRenderer : Component
    {
        public Material material;
        public Color startColor, endColor;
        public float startWidth, endWidth;
        Vector3[] positions = new Vector3[0];

        public void SetColors(Color start, Color end) => (startColor, endColor) = (start, end);
        public void SetWidth(float start, float end) => (startWidth, endWidth) = (start, end);
        public void SetVertexCount(int count) => Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader) => this.shader = shader;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class AudioSource : Behaviour
    {
        // Seconds that the clip lasts; 0 plays until stopped.
        public float length;
        bool playing;
        float startedAt;

        public bool isPlaying => playing && (length <= 0 || Engine.time - startedAt < length);

        public void Play()
        {
            playing = true;
            startedAt = Engine.time;
        }

        public void Stop() => playing = false;
    }

    public class Animator : Behaviour
    {
        public bool isPlaying;
        public int stateNameHash;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void Play(int stateNameHash)
        {
            this.stateNameHash = stateNameHash;
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }
}
