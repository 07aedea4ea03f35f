// Stand-in for the spline asset: its editor attributes and two namespaces named by using-directives.
using System;

namespace FluffyUnderware.DevTools
{
    [Flags]
    public enum AttributeOptionsFlags { Compact = 1 }

    public class LabelAttribute : Attribute
    {
        public LabelAttribute(string label, string tooltip) { }
    }

    public class VectorExAttribute : Attribute
    {
        public AttributeOptionsFlags Options;
        public int Precision;

        public VectorExAttribute(string label, string tooltip) { }
    }
}

// A namespace exists only through a type in it; one internal type is the least that lets
// `using FluffyUnderware.DevTools.Extensions;` and `using FluffyUnderware.Curvy.Utils;` compile.
namespace FluffyUnderware.DevTools.Extensions
{
    internal static class NamespacePlaceholder { }
}

namespace FluffyUnderware.Curvy.Utils
{
    internal static class NamespacePlaceholder { }
}
