using System;

namespace LorvoNo.Infrastructure.Utils.Formatters
{
    /// <summary>
    /// A context that fills the {name} entries of a pattern with its own values.
    /// </summary>
    public interface IFormattableContext
    {
        string Format(string pattern);

        string Format(string pattern, FormatMethod method);

        string Format(string pattern, FormatMethod method, IFormatProvider provider);
    }
}
