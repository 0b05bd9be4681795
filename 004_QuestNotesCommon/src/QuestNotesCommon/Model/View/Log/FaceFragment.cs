/*
 * Holds a log fragment's Id; CreateNewId makes random eight-character Ids.
 */
using System;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.View.Log
{
  public class FaceFragment : TextFragment
  {
    public const int IdLength = 8;
    public const int TotalLength = 16;

    public string Id { get; set; }

    public static string CreateNewId()
    {
      // Keeps the first eight hex digits of the GUID, the part before its first hyphen.
      return Guid.NewGuid().ToString().Remove(IdLength);
    }
  }
}
