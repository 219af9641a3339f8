// Stand-in for Unity IAP's MiniJson: decodes JSON into Dictionary<string, object>, List<object> and plain values.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            if (json == null) return null;
            try { return Plain(JToken.Parse(json)); }
            catch (Newtonsoft.Json.JsonException) { return null; }
        }

        /// <summary>
        /// ISO date strings become DateTime here, because JToken.Parse reads dates by default,
        /// whereas MiniJson keeps them as strings.
        /// </summary>
        static object Plain(JToken t) => t switch
        {
            JObject o => o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value)),
            JArray a => a.Select(Plain).ToList(),
            JValue v => v.Value,
            _ => null
        };
    }
}
