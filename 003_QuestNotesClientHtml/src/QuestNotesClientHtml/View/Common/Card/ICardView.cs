namespace QuestNotesClientHtml.View.Common.Card
{
	/// <summary>
	/// 詳細カードに表示するカードビューのインターフェイス
	/// </summary>
	public interface ICardView
	{
	}
}
