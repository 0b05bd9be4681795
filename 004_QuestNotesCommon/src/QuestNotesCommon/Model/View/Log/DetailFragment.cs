/*
 * Shows a detail record in a log: Load turns Type into a detail type and fetches the record by Id
 * into DetailData. Text shows the record's name, or a fixed placeholder until a record is loaded.
 */
using System;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.View.Log
{
  public class DetailFragment : TextFragment
  {
    public virtual IDetailData DetailData { get; set; }

    public string Id { get; set; }
    public string Type { get; set; }

    public override string Text
    {
      get {
        if(DetailData != null) {
          return string.Format("{0}", DetailData.Name);
        }

        return "[データが見つかりません]";
      }
      // Text is derived, so assignments are ignored.
      set {
      }
    }

    public virtual Task Load()
    {
      return DetailUtility.Load(DetailUtility.GetDetailType(Type), Id).ContinueWith(p => {
        DetailData = p.Result;
      });
    }
  }
}
