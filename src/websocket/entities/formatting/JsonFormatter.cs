/*
 * Wraps Newtonsoft.Json: Format writes indented JSON of public fields, and Parse reads JSON into
 * the requested type.
 */
using Newtonsoft.Json;

namespace Garravia.CloudPrintAgent.websocket.entities.formatting
{
    public static class JsonFormatter
    {
        public static string Format(object obj) =>
            JsonConvert.SerializeObject(obj, Formatting.Indented);

        public static T Parse<T>(string json) => 
        JsonConvert.DeserializeObject<T>(json);
    }
}
