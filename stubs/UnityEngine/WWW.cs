// Stand-in for the Unity engine: WWW, a download of an http:// or file:// address that runs
// in the background (text, bytes, error, isDone, progress, assetBundle), and AssetBundle.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task m_task;
        byte[] m_bytes;
        string m_error;

        public WWW(string url)
        {
            m_task = Task.Run(() => Fetch(url));
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so each call downloads again, unlike
        /// Unity, which keeps bundles in its cache by version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        void Fetch(string address)
        {
            try
            {
                if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    m_bytes = File.ReadAllBytes(address.Substring("file://".Length));
                }
                else
                {
                    using (HttpResponseMessage resp = s_http.GetAsync(address).GetAwaiter().GetResult())
                    {
                        if (!resp.IsSuccessStatusCode)
                        {
                            m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                            return;
                        }
                        m_bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
        }

        public bool isDone
        {
            get { return m_task.IsCompleted; }
        }

        /// <summary>
        /// Progress jumps from 0 to 1 here, while Unity reports the fraction downloaded so far.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public string error
        {
            get { return isDone ? m_error : null; }
        }

        public byte[] bytes
        {
            get
            {
                m_task.Wait();
                return m_bytes ?? new byte[0];
            }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public AssetBundle assetBundle
        {
            get { return m_error == null ? new AssetBundle(bytes) : null; }
        }

        public void Dispose()
        {
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        public TextAsset(byte[] data)
        {
            m_bytes = data;
        }

        internal TextAsset() : this(new byte[0])
        {
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_bytes); }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>A bundle here holds one text asset: Load(name) gives it, whatever the name.</summary>
    public class AssetBundle : Object
    {
        readonly byte[] m_bytes;

        internal AssetBundle(byte[] data)
        {
            m_bytes = data;
        }

        public Object Load(string name)
        {
            return new TextAsset(m_bytes) { name = name };
        }

        public Object Load(string name, Type type)
        {
            return Load(name);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
