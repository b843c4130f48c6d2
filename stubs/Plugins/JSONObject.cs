// Stand-in for the JSONObject plug-in, over Newtonsoft's JToken.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JToken _t;

    public JSONObject()
    {
        _t = new JObject();
    }

    public JSONObject(string json)
    {
        try
        {
            _t = JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None });
        }
        catch (JsonException)
        {
            _t = json;
        }
    }

    internal JSONObject(JToken t)
    {
        _t = t;
    }

    static JSONObject Of(JToken t) => t == null ? null : new JSONObject(t);

    public JSONObject this[int i] => Of(_t[i]);
    public JSONObject this[string key] => Of(_t[key]);
    public string str => (string)_t;
    public int Count => _t is JContainer c ? c.Count : 0;

    public void AddField(string name, string v) => Add(name, v);
    public void AddField(string name, int v) => Add(name, v);
    public void AddField(string name, float v) => Add(name, v);
    public void AddField(string name, bool v) => Add(name, v);
    public void AddField(string name, JSONObject v) => Add(name, v._t);
    void Add(string name, JToken v) => ((JObject)_t)[name] = v;

    public override string ToString() => _t.ToString(Formatting.None);
}
