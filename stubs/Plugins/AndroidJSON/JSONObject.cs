// Stand-in for the AndroidJSON plug-in namespace: an empty JSONObject type (the scripts only alias it).
namespace AndroidJSON
{
    public class JSONObject
    {
    }
}
