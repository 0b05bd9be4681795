namespace PhoneGapSharpCore.Document
{
    public enum Visibility
    {
        Visible,
        Collapse
    }
}
