// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and web requests
// (UnityEngine.Networking). A web request is a real HTTP GET; with the setting WEB_ORIGIN (e.g.
// http://127.0.0.1:8080) it goes to that origin with the same path and query.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public class Button : Behaviour
    {
        Graphic graphic;

        public SpriteState spriteState;

        public Graphic targetGraphic { get => graphic ?? (graphic = GetComponent<Graphic>()); set => graphic = value; }

        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        string url;

        /// <summary>
        /// Stored but never read; the request is sent the same either way.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            string origin = Environment.GetEnvironmentVariable("WEB_ORIGIN");
            Uri uri = string.IsNullOrEmpty(origin) ? new Uri(url) : new Uri(new Uri(origin), new Uri(url).PathAndQuery);
            client.GetAsync(uri).ContinueWith(task =>
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    isNetworkError = true;
                }
                else
                {
                    isHttpError = !task.Result.IsSuccessStatusCode;
                    downloadHandler.text = task.Result.Content.ReadAsStringAsync().Result;
                }
                // Set from the HttpClient continuation's thread-pool thread, not on the frame loop
                // as in Unity.
                operation.isDone = true;
            });
            return operation;
        }

        /// <summary>The reply is read whole when it arrives, so nothing is left open to release.</summary>
        public void Dispose()
        {
        }
    }
}
