namespace Tekla.Reviewer.Primitives.Tests
{
    using System;
    using System.Linq;
    using System.Threading;
    using Xunit;

    public class LinkTests
    {
        private readonly Session session = new Session();

        [Fact]
        public void LinksFollowTheRulesOfTheirType()
        {
            var project = new Project { Name = "Links" };
            session.Projects.Create(project);
            session.Projects.Open(project, null, CancellationToken.None);
            var data = session.Data;
            var note = new Note();
            var comment = new Comment();
            data.Notes.Add(note);
            data.Comments.Add(comment);
            // A part identifier is the model file library identifier, a slash and an IFC global
            // id.
            var part = Primitive.CreateIdentifier(ModelFile.LibraryName) + "/2O2Fr$t4X7Zf8NOew3FLOH";

            // An unknown type, a comment-to-note link in the reverse direction, and a parts link
            // whose target is a comment all throw ArgumentException.
            Assert.Throws<ArgumentException>(() => data.AddLink("unknown", note.Identifier, comment.Identifier));
            Assert.Throws<ArgumentException>(() => data.AddLink(LinkTypeNames.Comments, comment.Identifier, note.Identifier));
            Assert.Throws<ArgumentException>(() => data.AddLink(LinkTypeNames.Parts, note.Identifier, comment.Identifier));
            data.AddLink(LinkTypeNames.Image, "project://snapshots/a", "project://images/a.png");
            data.AddLink(LinkTypeNames.Redlines, "project://views/a", "project://redlines/a");
            // A snapshot takes only one image, so a second image link from the same source is
            // refused.
            Assert.Throws<ArgumentException>(() => data.AddLink(LinkTypeNames.Image, "project://snapshots/a", "project://images/b.png"));

            data.AddLink(LinkTypeNames.Comments, note.Identifier, comment.Identifier);
            data.AddLink(LinkTypeNames.Parts, note.Identifier, part);
            Assert.Equal(new[] { note.Identifier }, data.FindLinkSources(LinkTypeNames.Parts, part));

            data.Notes.Remove(note);
            // Removing the note's links also removes the comment linked from it.
            data.RemoveLinks(note.Identifier);

            Assert.Null(data.Comments[comment.Identifier]);
            Assert.Empty(data.FindLinkSources(LinkTypeNames.Parts, part));
            // The image and redline links remain, since neither involved the note.
            Assert.Equal(2, data.Links.Count());
            // Deletes the project so it does not carry over into other tests.
            session.Projects.Delete(project, null, CancellationToken.None);
        }

        [Fact]
        public void IdentifiersNameTheirLibraryAndItem()
        {
            Assert.Equal("project://notes/abc", Primitive.FormatIdentifier(Note.LibraryName, "abc"));
            var note = new Note();
            Assert.StartsWith("project://notes/", note.Identifier);
            Assert.Equal(note.Identifier, Primitive.FormatIdentifier(Note.LibraryName, note.ShortIdentifier));
            // Parse throws unless a new note's short identifier is a Guid string.
            Guid.Parse(note.ShortIdentifier);

            var part = "project://modelreferences/5d1c/2O2Fr$t4X7Zf8NOew3FLOH";
            // The library is the first segment after the scheme and the short identifier is the
            // last. For a part, the middle segment is skipped.
            Assert.Equal("modelreferences", Primitive.GetLibraryName(part));
            Assert.Equal("2O2Fr$t4X7Zf8NOew3FLOH", Primitive.GetShortIdentifier(part));
            // A library with no item segment still yields its name, and a string with no scheme
            // yields null.
            Assert.Equal("persons", Primitive.GetLibraryName("project://persons"));
            Assert.Null(Primitive.GetLibraryName("notes/abc"));
            Assert.Throws<ArgumentException>(() => Primitive.FormatIdentifier(Note.LibraryName, ""));
        }
    }
}
