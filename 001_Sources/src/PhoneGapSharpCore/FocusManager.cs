/*
 * Tracks focus across nested controls. _lastControl is the focused control, and _focusedControls
 * holds it plus any of its ancestors that got focus earlier and have not lost it. Focusing a
 * control raises OnGotFocus on it, then OnLostFocus on every tracked control that is neither it
 * nor one of its ancestors. Moving focus inside a parent therefore keeps the parent focused.
 */
using PhoneGapSharpCore.Document;
using System.Collections.Generic;
using System.Linq;

namespace PhoneGapSharpCore
{
    public static class FocusManager
    {
        private static List<HtmlControlBase> _focusedControls;

        private static HtmlControlBase _lastControl;

        static FocusManager()
        {
            _focusedControls = new List<HtmlControlBase>();
        }

        public static HtmlControlBase GetFocusedControl()
        {
            return _lastControl;
        }

        private static bool IsAncestor(HtmlControlBase control, HtmlControlBase target)
        {
            for (var item = control.Parent; item != null; item = item.Parent)
            {
                if (item == target)
                    return true;
            }
            return false;
        }

        internal static void SetFocusedControl(HtmlControlBase control)
        {
            if (_lastControl == control)
                return;

            control.OnGotFocus();

            var lastFocused = _lastControl;
            _lastControl = control;

            if (lastFocused != null)
            {
                // Iterates a copy because items are removed inside the loop.
                foreach (var item in _focusedControls.ToList())
                {
                    if (item != control && !IsAncestor(control, item))
                    { 
                        _focusedControls.Remove(item);
                        item.OnLostFocus();
                    }
                }
            }

            if (!_focusedControls.Contains(control))
                _focusedControls.Add(control);
        }
    }
}
