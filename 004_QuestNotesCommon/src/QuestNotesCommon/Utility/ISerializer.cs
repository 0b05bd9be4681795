/*
 * Contract for turning single objects and lists into strings and back, with a separate pair of
 * methods for JSON; each Deserialize method reads text in the form its matching Serialize method
 * writes.
 */
using System.Collections.Generic;

namespace QuestNotesCommon.Utility
{
    public interface ISerializer
    {
        string Serialize<T>(T targetObject);
        T Deserialize<T>(string elem);
        string SerializeList<T>(IEnumerable<T> enumerable);
        List<T> DeserializeList<T>(string elem);
        string SerializeJson<T>(T targetObject);
        T DeserializeJson<T>(string elem);
    }
}
