/*
 * Dictionary is a singleton holding a fixed map from text key to shown text. Get indexes the map
 * directly, so any key other than LOG_IN or LOG_OUT throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Missiles
{
    /// <summary>
    /// The UI texts, by key.
    /// </summary>
    public class Dictionary : MonoBehaviour
    {
        public const string LOG_IN = "logIn";
        public const string LOG_OUT = "logOut";

        public static Dictionary instance;

        private Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { LOG_IN, "Log in" },
            { LOG_OUT, "Log out" }
        };

        void Awake ()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        public string Get (string key)
        {
            return texts[key];
        }
    }
}
