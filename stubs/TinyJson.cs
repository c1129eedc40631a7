// Stand-in for the TinyJson parser, which no registry serves: hands the parsing on to System.Text.Json.
using System.Text.Json;

namespace TinyJson
{
    public static class JSONParser
    {
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json);
        }
    }
}
