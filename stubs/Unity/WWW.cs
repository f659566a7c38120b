// Stand-in for Unity's WWW: a real HTTP POST of the form's fields.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
  public class WWWForm {
    internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
    public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
  }

  public class WWW {
    /// <summary>
    /// The response body is never read here, unlike Unity's WWW, which downloads it.
    /// </summary>
    static readonly HttpClient client = new HttpClient();
    readonly Task task;
    public readonly string url;

    public WWW(string url, WWWForm form) {
      this.url = url;
      task = send(url, form);
    }

    static async Task send(string url, WWWForm form) {
      (await client.PostAsync(url, new FormUrlEncodedContent(form.fields))).EnsureSuccessStatusCode();
    }

    public bool isDone { get { return task.IsCompleted; } }
    public string error { get { return task.IsFaulted ? task.Exception.GetBaseException().Message : null; } }
  }
}
