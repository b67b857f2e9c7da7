// Stand-in for the engine (not rebuilt): the components the scripts use, keeping their values;
// sound and text changes are written out as event lines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Component
    {
        Dictionary<string, int> integers;

        public int GetInteger(string name) => integers?.GetValueOrDefault(name) ?? 0;
        /// <summary>
        /// Any name is stored here; Unity's Animator only sets parameters its controller defines
        /// and warns for others.
        /// </summary>
        public void SetInteger(string name, int value) => (integers ??= new Dictionary<string, int>())[name] = value;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public void Play() => Host.Log($"Play {clip.name} {Host.F(volume)}");
        public void Pause() => Host.Log($"Pause {clip.name}");
        /// <summary>
        /// Does nothing and writes no line here; Unity's Stop halts the clip being played.
        /// </summary>
        public void Stop() { }
        public void PlayOneShot(AudioClip oneShot) => Host.Log($"PlayOneShot {oneShot.name} {Host.F(volume)}");
    }

    public class Camera : Component
    {
        public float fieldOfView = 60f;
    }

    public class Texture : Object { }

    public class Material
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
    }

    public class SkinnedMeshRenderer : Component
    {
        public Material sharedMaterial = new Material();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color;
    }

    public class Text : Component
    {
        string shown;

        public string text
        {
            get => shown;
            set
            {
                if (value != shown) Host.Log($"Text {name}: {value}");
                shown = value;
            }
        }
    }

    public class Selectable : Component { }

    public class Button : Selectable
    {
        public Action onClick;
    }

    public class Slider : Selectable
    {
        float current;
        public Action<float> onValueChanged;

        // 0..1; onValueChanged when it changes.
        public float value
        {
            get => current;
            set
            {
                value = Math.Clamp(value, 0f, 1f);
                if (value == current) return;
                current = value;
                onValueChanged?.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    // Holds the selection; its input module: Submit clicks the selected Button, Vertical moves the selection
    // through the Buttons and Sliders in the order the scene made them, Horizontal moves a selected Slider by 0.1.
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        internal void Process()
        {
            GameObject selected = currentSelectedGameObject;
            if (!selected || !selected.activeInHierarchy) return;
            if (Input.GetButtonDown("Submit")) selected.GetComponent<UI.Button>()?.onClick?.Invoke();
            int down = -Input.AxisPressed("Vertical");
            if (down != 0)
            {
                List<GameObject> order = GameObject.all.Where(g => g.activeInHierarchy && g.GetComponent<UI.Selectable>() != null).ToList();
                int next = order.IndexOf(selected) + down;
                if (next >= 0 && next < order.Count) currentSelectedGameObject = order[next];
            }
            UI.Slider slider = selected.GetComponent<UI.Slider>();
            if (slider != null) slider.value += 0.1f * Input.AxisPressed("Horizontal");
        }
    }
}
