// Stand-in for the MiniJSON decoder, handed on to Newtonsoft.Json: an object decodes to a dictionary of its fields.
using System.Collections.Generic;
using Newtonsoft.Json;

public class MiniJSON_InAPP
{
    public static object jsonDecode(string json)
    {
        return JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
    }
}
