/*
 * Tests the search terms that MEF composes in the session's container. The input is a small inline
 * IFC model with two walls, where only Wall A carries a property value. The test loads the model,
 * maps reference objects to parts through the container's mocked IModelParts, and matches parts
 * and reference objects against a free-text term. It then matches against a model-inclusion term
 * combined with an identifier exclusion. Finally it removes the model and checks that its parts
 * are gone.
 */
namespace Tekla.Reviewer.Primitives.Tests
{
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Moq;
    using Tekla.ModelSharingFoundation.Data;
    using Xunit;

    public class SearchTests
    {
        /// <summary>
        /// Entity #22 relates the property set #21, holding FireRating 'EI 60', to wall #10 only,
        /// so Wall B has no such value.
        /// </summary>
        private const string Ifc =
            "ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION((''),'2;1');\nFILE_NAME('walls.ifc','',(''),(''),'','','');\n" +
            "FILE_SCHEMA(('IFC2X3'));\nENDSEC;\nDATA;\n#1=IFCCARTESIANPOINT((0.,0.,0.));\n#2=IFCAXIS2PLACEMENT3D(#1,$,$);\n" +
            "#3=IFCLOCALPLACEMENT($,#2);\n#4=IFCPERSON($,'Doe','Jane',$,$,$,$,$);\n#5=IFCORGANIZATION($,'Office',$,$,$);\n" +
            "#6=IFCPERSONANDORGANIZATION(#4,#5,$);\n#7=IFCAPPLICATION(#5,'1.0','Sample','Sample');\n" +
            "#8=IFCOWNERHISTORY(#6,#7,$,.ADDED.,$,$,$,1714644000);\n" +
            "#10=IFCWALL('1WALLA0000000000000000',#8,'Wall A',$,$,#3,$,$);\n" +
            "#11=IFCWALL('1WALLB0000000000000000',#8,'Wall B',$,$,#3,$,$);\n" +
            "#20=IFCPROPERTYSINGLEVALUE('FireRating',$,IFCLABEL('EI 60'),$);\n" +
            "#21=IFCPROPERTYSET('0PSWA00000000000000000',#8,'Pset_WallCommon',$,(#20));\n" +
            "#22=IFCRELDEFINESBYPROPERTIES('0RPWA00000000000000000',#8,$,$,(#10),#21);\nENDSEC;\nEND-ISO-10303-21;\n";

        private readonly Session session = new Session();

        [Fact]
        public void ObjectsAreFoundByAttributeValue()
        {
            var path = Path.Combine(Session.DataHome, "walls.ifc");
            File.WriteAllText(path, Ifc);
            var model = new Model(new ModelFile(path));
            // The manager is disposed once loading is done, but the model's parts are still used
            // afterwards.
            using (var manager = new ReferenceFileManager())
            {
                manager.AddPlugInsFromRegistry();
                ((IReferenceFileInfo)model).Loaded(manager.LoadReferenceFile(path), CancellationToken.None);
            }
            var wallA = model.Parts.Single(i => i.Identifier.EndsWith("1WALLA0000000000000000"));
            var wallB = model.Parts.Single(i => i.Identifier.EndsWith("1WALLB0000000000000000"));
            // Mock.Get throws unless the container's IModelParts export is a Moq mock. Each
            // reference object maps to the single part holding it.
            Mock.Get(session.Container.GetExportedValue<IModelParts>())
                .Setup(i => i.GetPart(It.IsAny<ReferenceObject>()))
                .Returns((ReferenceObject o) => model.Parts.Single(i => i.ReferenceObject == o));
            var search = session.Container.GetExportedValue<ISearchTerms>();

            // The lower-case text matches the value "EI 60", so text matching ignores case.
            search.Terms.Add(new TextSearchTerm { Text = "ei 60" });
            Assert.True(search.Match(wallA));
            Assert.False(search.Match(wallB));
            Assert.True(search.Match(wallA.ReferenceObject));
            // The attribute values for Wall A include the label exactly as written in the file.
            Assert.Equal(new[] { "EI 60" }, session.Container.GetExportedValue<IModels>().GetAttributeValues(wallA.ReferenceObject).Where(i => i == "EI 60"));

            search.Terms.Clear();
            search.Terms.Add(new BelongsToModelSearchTerm { Identifiers = new[] { model.ModelFile.Identifier }, Include = true });
            // The model term includes both walls and the identifier term excludes Wall A. The
            // exclusion wins, so only Wall B matches.
            search.Terms.Add(new IdentifierSearchTerm { Identifiers = new[] { wallA.Identifier }, Include = false });
            Assert.False(search.Match(wallA));
            Assert.True(search.Match(wallB));

            ((IReferenceFileInfo)model).Removed();
            Assert.Empty(model.GetParts(wallA.Index));
        }
    }
}
