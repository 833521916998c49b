// Stand-in für das Quellpaket SimpleJson, das hier nicht zu haben ist: nur die aufgerufenen Member.
// Das Parsen übernimmt der JavaScriptSerializer des Frameworks (Objekte als IDictionary<string, object>).
using System.Web.Script.Serialization;

namespace SimpleJson
{
    public static class SimpleJson
    {
        public static object DeserializeObject(string json)
        {
            return new JavaScriptSerializer().DeserializeObject(json);
        }
    }
}
