// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, TMPro): plain objects with no renderer, enough
// for the plugin's code to run. Input reads the keys the host holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private bool _destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj._destroyed;

        /// <summary>
        /// The object is marked destroyed at once here, while Unity destroys it at the end of the
        /// current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                obj.OnDestroyed();
            }
        }

        internal virtual void OnDestroyed() => _destroyed = true;
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new();

        public string name;

        public GameObject(string name) => this.name = name;

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy =>
            activeSelf && (GetComponent<RectTransform>()?.parent?.gameObject.activeInHierarchy ?? true);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            _components.Add(component);
            // Only Awake is sent here, and it is sent on every add, while Unity sends Awake and
            // OnEnable on an active object and Start before its first Update.
            component.Send("Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => _components.OfType<T>().FirstOrDefault();

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            foreach (var component in _components)
            {
                Destroy(component);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        internal void Send(string message) => GetType()
            .GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(this, null);
    }

    public class MonoBehaviour : Component
    {
        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            Send("OnDestroy");
        }
    }

    public class RectTransform : Component
    {
        public readonly List<RectTransform> children = new();
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        public RectTransform parent { get; private set; }

        public void SetParent(RectTransform value)
        {
            // The old parent keeps this child in its list here, while Unity takes the transform
            // out of the old parent's children.
            parent = value;
            value?.children.Add(this);
        }

        public RectTransform Find(string name) => children.Find(child => child.gameObject.name == name);

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            parent?.children.Remove(this);
            foreach (var child in children.ToArray())
            {
                Destroy(child.gameObject);
            }
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    }

    public struct Vector2Int
    {
        public int x, y;

        public Vector2Int(int x, int y) => (this.x, this.y) = (x, y);

        public static Vector2Int zero => new(0, 0);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
    }

    public enum KeyCode { LeftShift, LeftControl }

    public static class Input
    {
        public static readonly HashSet<KeyCode> Held = new();

        public static bool GetKey(KeyCode key) => Held.Contains(key);
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// This is a plain delegate, so assigning it replaces any earlier handler, while Unity's
        /// onClick is a UnityEvent that takes listeners through AddListener.
        /// </summary>
        public Action onClick;

        // A click: reaches onClick only on an active, interactable button.
        public void Press()
        {
            var group = gameObject.GetComponent<CanvasGroup>();
            if (interactable && gameObject.activeInHierarchy && (group == null || group.interactable))
            {
                onClick?.Invoke();
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
        public UnityEngine.Color color;
    }

    public enum TextAlignmentOptions { Top, Left, Center }
}
