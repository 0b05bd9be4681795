/*
 * Turns a Visibility into inline CSS: Collapse gives "display:none;" and every other value gives
 * the empty declaration "display:;".
 */
namespace PhoneGapSharpCore.Document
{
    public static class VisibilityExtend
    {
        public static string ToStyleText(this Visibility visibility)
        {
            string result = "";
            if (visibility == PhoneGapSharpCore.Document.Visibility.Collapse)
            {
                result += "display:none;";
            }
            else
            {
                result += "display:;";
            }
            return result;
        }
    }
}
