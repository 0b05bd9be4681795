/*
 * A drop-down element whose SelectedIndex is read and written through the base property mapping to
 * the page's "selectedIndex" prop, using the "selectmenu" script name.
 */
namespace PhoneGapSharpCore.Document.Elements
{
    /// <summary>
    /// ドロップダウン(select要素)
    /// </summary>
    public class Select : HtmlElement
    {
        private int _selectedIndex;

        public int SelectedIndex
        {
            get { return GetPropertyValue(_selectedIndex, "prop", "selectedIndex"); }
            set { _selectedIndex = SetPropertyValue(value, "prop", "selectedIndex"); }
        }

        protected override string ScriptName
        {
            get { return "selectmenu"; }
        }
    }
}
