// Stand-in for the engine's animation, audio, font, material and mesh renderer holders: they keep what the scripts set and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public bool isInitialized { get { return true; } }

        /// <summary>
        /// SetTrigger does nothing in this stub, unlike Unity, where it sets the named trigger
        /// parameter on the Animator.
        /// </summary>
        public void SetTrigger(string name)
        {
        }

        public void Rebind()
        {
        }
    }

    public class AudioSource : Behaviour
    {
    }

    public class Font : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color color)
        {
            colors[name] = color;
        }

        public Color GetColor(string name)
        {
            colors.TryGetValue(name, out var color);
            return color;
        }
    }

    public class Renderer : Component
    {
        public Material[] materials { get; set; } = new Material[0];
    }

    public class MeshRenderer : Renderer
    {
    }

    public static class WWW
    {
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }
}
