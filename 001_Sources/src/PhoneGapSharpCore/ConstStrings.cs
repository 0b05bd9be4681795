/*
 * Holds attribute names and dotted script function paths as compile-time constants, built by
 * joining one namespace prefix, so changing the prefix changes every derived path at once.
 */
namespace PhoneGapSharpCore
{
    public static class ConstStrings
    {
        public const string StringTypeMarker = "|";

        public const string Control = "control";
        public const string Id = "id";
        public const string Style = "style";
        public const string Class = "class";
        public const string For = "for";
        public const string Container = "container";
        public const string Namespace = "PhoneGapSharp";
        public const string Binder = ".Binder";

        public const string RegisterEnumNames = Namespace + ".EnumNameContainer.register";

        /// <summary>
        /// Binder already starts with a dot, so joining needs no separator: Namespace + Binder +
        /// ".bind" gives "PhoneGapSharp.Binder.bind".
        /// </summary>
        public const string Bind = Namespace + Binder + ".bind";
        public const string UnbindByControl = Namespace + Binder + ".unbindByControl";
        public const string Unbind = Namespace + Binder + ".unbind";
        public const string PropertyChanged = Namespace + Binder + ".propertyChanged";

        public const string AddElement = Namespace + ".addElement";
        public const string RemoveElement = Namespace + ".removeElement";
        
        public const string ParseOrDefault = Namespace + ".parseOrDefault";
        
        public const string Call = Namespace + ".call";
    }
}
