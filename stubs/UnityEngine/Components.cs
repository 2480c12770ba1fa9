// Stand-in for the Unity engine's built-in components: Camera, Animator, CanvasGroup, audio, sprites
// and 2D circle colliders (their overlaps are checked by Host each frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 50f;

        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => FindObjectOfType<Camera>();
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string parameter, bool value) => bools[parameter] = value;

        public bool GetBool(string parameter) => bools.TryGetValue(parameter, out bool value) && value;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool mute;

        public void PlayOneShot(AudioClip clip)
        {
            if (!mute && clip != null)
            {
                Console.WriteLine("Sound: " + clip.name);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger = true;

        internal virtual float Radius => 0;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Radius => radius;
    }
}
