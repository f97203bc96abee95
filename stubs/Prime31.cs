// Stand-in for the Prime31 plugins' utilities: logObject prints the object as JSON.
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
    public class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(JsonConvert.SerializeObject(obj));
        }
    }
}
