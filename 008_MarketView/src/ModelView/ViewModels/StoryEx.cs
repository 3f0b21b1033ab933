/*
 * Flattens content parts into one string joined by ". ", returning an empty string when there are
 * no parts.
 */
using System.Collections.Generic;
using System.Linq;

namespace ModelView.ViewModels
{
    using Utility.Helpers;

    public static class StoryEx
    {
        public static string AsText(this IEnumerable<ContentPart> contentParts) =>
            contentParts.IsNone() ?
                string.Empty :
                contentParts.Select(part => part.Text).Join(". ");
    }
}
