// Stand-in for the Unity engine's built-in components: Camera, Animator, CanvasGroup, audio, sprites
// and 2D circle colliders (their overlaps are checked by Host each frame).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 50f;

        public float aspect => (float)Screen.width / Screen.height;
    }

    public class Animator : Behaviour
    {
        public void SetBool(string parameter, bool value)
        {
        }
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
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                Console.WriteLine("Sound: " + clip.name);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        internal virtual float Radius => 0;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Radius => radius;
    }
}
