/*
 * Extension helpers that build a 3D markup placed at an issue's markup position, optionally with
 * the issue's segments added, and that build a sorted, comma-separated summary of the types found
 * in a set of model parts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer.ViewModel.Issues
{
    using Tekla.Reviewer.Primitives;

    public static class Extensions
    {
        public static MarkupEntityMultiMaterial ToMarkup(this Issue issue, int counter)
        {
            var markupPosition = new PositionVector(issue.MarkupPosition);
            var markup = new MarkupEntityMultiMaterial(markupPosition);
            return markup;
        }

        /// <summary>
        /// Builds the base markup through ToMarkup first, then adds the issue's segments to that
        /// same instance.
        /// </summary>
        public static MarkupEntityMultiMaterial ToMarkupWithSegments(this Issue issue, int counter)
        {
            var markup = issue.ToMarkup(counter);
            markup.AddSegments3(issue.Segments);
            return markup;
        }

        public static string ToNamesString(this IEnumerable<ModelPart> parts)
        {
            if (parts == null)
                throw new System.ArgumentNullException(nameof(parts));

            // The SortedSet removes duplicate type names and orders them, so parts typed B, A, A
            // give "A, B". A null part adds "?" and a null Type adds "<Undefined>". An empty
            // sequence gives an empty string.
            var sortedSet = new SortedSet<string>();

            foreach (var part in parts)
            {
                if (part != null)
                {
                    sortedSet.Add(part.Type ?? "<Undefined>");
                }
                else
                {
                    sortedSet.Add("?");
                }
            }

            var stringBuilder = new StringBuilder();

            foreach (var item in sortedSet)
            {
                // The separator goes before every item except the first.
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(", ");
                }
                stringBuilder.Append(item);
            }

            return stringBuilder.ToString();
        }
    }
}
