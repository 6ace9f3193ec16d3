// Stand-in for Unity's WWW and WWWForm, doing real HTTP with HttpClient: a WWW starts its request
// at once, and a coroutine that yields it resumes when it is done.
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseProxy = false });
        private readonly Task m_task;
        private byte[] m_bytes = new byte[0];
        private string m_error;

        public WWW(string a_url)
        {
            m_task = Send(new HttpRequestMessage(HttpMethod.Get, a_url));
        }

        public WWW(string a_url, WWWForm a_form) : this(a_url, a_form.data, a_form.headers)
        {
        }

        public WWW(string a_url, byte[] a_postData, Hashtable a_headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, a_url);
            request.Content = new ByteArrayContent(a_postData);
            foreach (DictionaryEntry header in a_headers)
            {
                if (!request.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value))
                {
                    request.Content.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value);
                }
            }
            m_task = Send(request);
        }

        private async Task Send(HttpRequestMessage a_request)
        {
            try
            {
                HttpResponseMessage response = await s_client.SendAsync(a_request);
                m_bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode)
                {
                    m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (System.Exception e)
            {
                m_error = e.Message;
            }
        }

        public bool isDone
        {
            get { return m_task.IsCompleted; }
        }

        public string error
        {
            get { return m_error; }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_bytes); }
        }

        public static string EscapeURL(string a_text)
        {
            return WebUtility.UrlEncode(a_text);
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, byte[]>> m_files = new List<KeyValuePair<string, byte[]>>();
        private readonly List<string> m_fileNames = new List<string>();
        private readonly string m_boundary = System.Guid.NewGuid().ToString("N");

        public void AddField(string a_name, string a_value)
        {
            m_fields.Add(new KeyValuePair<string, string>(a_name, a_value));
        }

        public void AddField(string a_name, int a_value)
        {
            AddField(a_name, a_value.ToString());
        }

        public void AddBinaryData(string a_name, byte[] a_contents, string a_fileName)
        {
            m_files.Add(new KeyValuePair<string, byte[]>(a_name, a_contents));
            m_fileNames.Add(a_fileName);
        }

        // URL-encoded fields, or multipart once binary data is added.
        private HttpContent Content()
        {
            if (m_files.Count == 0)
            {
                return new FormUrlEncodedContent(m_fields);
            }
            MultipartFormDataContent content = new MultipartFormDataContent(m_boundary);
            foreach (KeyValuePair<string, string> field in m_fields)
            {
                content.Add(new StringContent(field.Value), field.Key);
            }
            for (int i = 0; i < m_files.Count; i++)
            {
                content.Add(new ByteArrayContent(m_files[i].Value), m_files[i].Key, m_fileNames[i]);
            }
            return content;
        }

        public Hashtable headers
        {
            get { return new Hashtable { { "Content-Type", Content().Headers.ContentType.ToString() } }; }
        }

        public byte[] data
        {
            get { return Content().ReadAsByteArrayAsync().Result; }
        }
    }
}
