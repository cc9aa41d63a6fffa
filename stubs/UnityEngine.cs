// Stand-in for the Unity engine (UnityEngine), which is not to be had here:
// only the members that this project calls. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private bool destroyed;

        /// <summary>
        /// Marks the object destroyed at once, so it tests false straight away; Unity delays the
        /// destruction until after the current frame's update.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is not null)
            {
                obj.destroyed = true;
            }
        }

        // As in Unity, a null or destroyed object is false.
        public static implicit operator bool(Object obj)
        {
            return obj is not null && !obj.destroyed;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject()
        {
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public record struct Vector3(float x, float y, float z);

    public readonly record struct Rect(float x, float y, float width, float height);

    public class Transform : Component
    {
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
    }

    public class Rigidbody : Component
    {
    }

    public class Animator : Component
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public static int StringToHash(string name)
        {
            return name.GetHashCode();
        }

        public void SetFloat(int id, float value)
        {
            floats[id] = value;
        }

        public float GetFloat(string name)
        {
            return floats.GetValueOrDefault(StringToHash(name));
        }
    }

    public class Texture : Object
    {
        protected Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
        }
    }

    public enum TextureFormat
    {
        RGB24
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
        }

        // There is no renderer here: no pixels are read or uploaded.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }
    }

    public class Camera : Component
    {
        public RenderTexture targetTexture { get; set; }

        // There is no renderer here: nothing is drawn.
        public void Render()
        {
        }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return textures.GetValueOrDefault(name);
        }
    }

    public class Renderer : Component
    {
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.textures = new Dictionary<string, Texture>(textures);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            textures = new Dictionary<string, Texture>(properties.textures);
        }
    }
}
