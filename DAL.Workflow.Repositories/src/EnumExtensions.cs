using System;

namespace SharedKernel.Global
{
    public static class EnumExtensions
    {
        // No language resources ship with these libraries, so the text is the member's name.
        public static string ToResourceLang(this Enum value) => value.ToString();
    }
}
