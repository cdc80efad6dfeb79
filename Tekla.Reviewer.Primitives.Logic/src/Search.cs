using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer.Primitives.Logic
{
    /// <summary>
    /// Matches model objects (a <see cref="ModelPart"/> or its <see cref="ReferenceObject"/>)
    /// against search terms; an object matches when every term matches. A text term is matched
    /// against the object's attribute values, an identifier term against the object's identifier
    /// and a model term against the identifier of its model file.
    /// </summary>
    [Export(typeof(ISearch))]
    public sealed class Search : ISearch
    {
        [Import(typeof(IModels))]
        public IModels Models { get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { get; set; }

        public bool Match(IEnumerable<SearchTerm> query, object obj)
        {
            var part = obj as ModelPart;
            if (part == null && obj is ReferenceObject)
                part = ModelParts.GetPart((ReferenceObject)obj);
            return part != null && query.All(term => term.Match(Data(term, part)));
        }

        private static IEnumerable<string> Data(SearchTerm term, ModelPart part)
        {
            if (term is BelongsToModelSearchTerm)
                return new[] { part.Model.ModelFile.Identifier };
            if (term is IdentifierSearchTerm)
                return new[] { part.Identifier };
            return part.Attributes.Select(Logic.Models.Text).Where(i => i != null).ToArray();
        }
    }

    /// <summary>
    /// The terms of the search the user is making.
    /// </summary>
    [Export(typeof(ISearchTerms))]
    public sealed class SearchTerms : ISearchTerms
    {
        private readonly ObservableCollection<SearchTerm> terms = new ObservableCollection<SearchTerm>();

        [Import(typeof(ISearch))]
        public ISearch Search { get; set; }

        public ICollection<SearchTerm> Terms
        {
            get { return terms; }
        }

        public bool Match(object obj)
        {
            return Search.Match(terms, obj);
        }
    }
}
