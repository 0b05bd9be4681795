/*
 * Lets C# code read one of five numeric control properties (opacity, height, width, X location or
 * Y location) by passing a ControlPropertyType value instead of a property name.
 */
using System;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;

namespace QuestNotesCommon.View.Control
{
    public static class IControlExtend
    {
        // XAMLからはプロパティ名で指定できるが、C#からはコードの型推論が効かなくて面倒。enumがあれば問題ない
        public static double GetPropertyValue(this IControl control, ControlPropertyType type)
        {
            if (type == ControlPropertyType.Opacity) return control.Opacity;
            if (type == ControlPropertyType.Height) return control.Height;
            if (type == ControlPropertyType.Width) return control.Width;
            if (type == ControlPropertyType.LocationX) return control.LocationX;
            if (type == ControlPropertyType.LocationY) return control.LocationY;
            // Any ControlPropertyType value other than those five ends here.
            throw new InvalidOperationException("invalid type");
        }
    }
}
