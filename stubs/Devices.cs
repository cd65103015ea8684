// Stand-ins for the engine's devices, assets and UI (sound, animation, rendering, physics bodies,
// Unity UI and TextMeshPro): no sound card, renderer or physics engine; each keeps, or prints, what
// the game asks of it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object { }

    public sealed class Sprite : Object { }

    public static class AudioListener
    {
        public static bool pause;
    }

    /// <summary>Prints a line for each sound it starts, and nothing while AudioListener.pause is set.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;

        public void Play() => Say(clip, loop ? " (loop)" : "");
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) => Say(clip, "");

        void Say(AudioClip sound, string how)
        {
            if (!AudioListener.pause) Debug.Log($"{gameObject.name} plays {sound.name}{how}");
        }
    }

    public class Animator : Component
    {
        /// <summary>Stand-in only: the last trigger set.</summary>
        public string trigger { get; private set; }
        public void SetTrigger(string name) => trigger = name;
    }

    public class Material
    {
        public Color color { get; private set; }
        public void SetColor(string name, Color value) => color = value;
    }

    public class Renderer : Component
    {
        Material own;
        public Material material => own ??= new Material();
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal bool Contains(Vector3 point)
        {
            Vector3 d = point - (transform.position + center);
            return Math.Abs(d.x) <= size.x / 2 && Math.Abs(d.y) <= size.y / 2 && Math.Abs(d.z) <= size.z / 2;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1f;
    }

    /// <summary>Setting isOn to a new value calls the value-changed listeners.</summary>
    public class Toggle : Component
    {
        bool value;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        public class ToggleEvent
        {
            readonly List<Action<bool>> calls = new List<Action<bool>>();
            public void AddListener(Action<bool> call) => calls.Add(call);
            internal void Invoke(bool value) => calls.ForEach(call => call(value));
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text { get; set; } = "";
        public void SetText(string sourceText) => text = sourceText;
    }
}
