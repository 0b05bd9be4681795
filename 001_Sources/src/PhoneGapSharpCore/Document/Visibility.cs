/*
 * Maps many spellings of show and hide onto two values, so each alias equals Visible or Collapse.
 */
namespace PhoneGapSharpCore.Document
{
    public enum Visibility
    {
        Visible,
        Collapse,
        Collapsed = Collapse,
        Hidden = Collapse,
        Invisible = Collapse,
        Hide = Collapse,
        none = Collapse,
        Shown = Visible,
        Show = Visible,
        visible = Visible
    }
}
