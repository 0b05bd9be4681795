namespace QuestNotesClientHtml.View.Main.Window
{
}
