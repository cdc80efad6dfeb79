/*
 * Turns the topics of a BCF zip stream into notes in the active project. Import reads every topic,
 * takes the target project from the first topic's reference link or else from the caller, and
 * checks it against the active project. It then converts each topic in turn. The topic's first BCF
 * comment becomes the note's text, owner and date, and its later comments become linked Comment
 * primitives. A camera in the visualization info adds a snapshot and an optional redline, and
 * component ids become part links. Projects and ProjectData are set through MEF composition and
 * must be present before Import runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Common.Geometry;
using Tekla.Bcf;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Comment = Tekla.Bcf.Comment;
using Tekla.Principal;

namespace Tekla.Reviewer.Services.Importers
{
	/// <summary>
	/// Exported through MEF as an IFileImporter; the imported properties below can be set from
	/// outside but read only inside this class.
	/// </summary>
	[Export(typeof(IFileImporter))]
	internal class BcfZipFileImporter : StreamImporterBase
	{
        /// <summary>
        /// Resolves projects by identifier, gives the active project and hands out per-project
        /// libraries of notes, comments and redlines.
        /// </summary>
        [Import(typeof(IProjects))]
        public IProjects Projects
        {
            private get;
            set;
        }

        /// <summary>
        /// Holds the persons, snapshots, model files, loaded models and link tables that imported
        /// notes are attached to.
        /// </summary>
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData
        {
            private get;
            set;
        }
        
        [Import(typeof(ITeklaPrincipal))]
        public ITeklaPrincipal TeklaPrincipal
        {
            private get;
            set;
        }

		#region Public Methods

		/// <summary>
		/// Reports Note as the imported type only when the path is non-empty and BcfFile.IsValid
		/// accepts it; otherwise it returns null.
		/// </summary>
		public override Type GetImportedType( string path )
		{
			if ( string.IsNullOrEmpty( path ) || !BcfFile.IsValid( path ) )
				return null;

			return typeof( Note );
		}

		public override Type GetImportedType( Stream stream )
		{
			if ( !BcfFile.IsValid( stream ) )
				return null;

			return typeof( Note );
		}

		/// <summary>
		/// Importing an empty file is not allowed: zero topics throws a
		/// ContentCompatibilityException wrapped in an ImportException.
		/// </summary>
		public override Project Import( Stream stream, Project project, string originPath,
			Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken,
			params ImportException[] bypassExceptions )
		{
			if ( stream == null )
				throw new ImportException( new ArgumentNullException( "stream" ) );

			var topics =
				BcfFile.Read( stream, onProgressChanged, cancellationToken )
					.ToList();

			if ( topics == null || topics.Count == 0 )
				throw new ImportException( new ContentCompatibilityException(
					Application.Current.FindStringResource( "BcfZipFileImporter.EmptyOrInvalidBcfZipFile" ) ) );

			// Only the first topic's reference link is looked up, so every topic in the file lands
			// in that single project.
			var originProject = OriginatingProject(topics);

			//if no project is origin or target project then throw exception
			if (originProject == null && project == null)
				throw new ImportException(new InvalidOperationException(
					Application.Current.FindStringResource("BcfZipFileImporter.NoAvailableTargetForBcfZipImport")));

			//if target project is not origin project. Note will be imported to another project.
			if (originProject == null)
				originProject = project;

			// A file from project A imported into a caller-given project B throws
			// TargetProjectException unless the caller listed it in bypassExceptions; if it is
			// bypassed, B becomes the target.
			if ( project != null && originProject != project)
			{
			    var targetProjectException = new TargetProjectException(originProject, project);
				bypassExceptions.ThrowIfNotBypassed( targetProjectException );
			    originProject = project;
			}

            // Notes are only written into the active project; any other target throws
            // ActiveProjectException before a topic is touched.
            if(Projects.ActiveProject != originProject)
            throw new ImportException(new ActiveProjectException(Projects.ActiveProject, originProject));

			// Topics are converted one by one, so an exception on a later topic is thrown after
			// earlier topics have already been added to the libraries.
			foreach (var bcfTopic in topics)
				ImportBcfTopicToProject(bcfTopic, originProject);

			return originProject;
		}

        private Project OriginatingProject(IEnumerable<BcfTopic> topics)
        {
            var identifier =
                topics.Select(bcfTopic => bcfTopic.Markup.Topic.ReferenceLink).FirstOrDefault();

            return Projects[ identifier ];
        }

		#endregion

		#region Private Methods

		private void ImportBcfTopicToProject( BcfTopic topic, Project currentProject )
		{
			if ( !HasAnyTopicData( topic ) )
				throw new ImportException( new ContentCompatibilityException(
					Application.Current.FindStringResource( "BcfZipFileImporter.EmptyOrInvalidBcfZipFile" ) ) );

			var note = AddNoteToProject( topic, currentProject );

			if ( note == null )
				throw new ImportException( new ContentCompatibilityException(
					Application.Current.FindStringResource( "BcfZipFileImporter.EmptyOrInvalidBcfZipFile" ) ) );

			// The first markup comment is already the note body, so only the other comments are
			// passed on; any comment equal to the first is also left out.
			if ( HasNoteInformation( topic ) && HasComments( topic ) )
			{
				AddCommentsToProject(
					from c in topic.Markup.Comment
					where !c.Equals( topic.Markup.Comment.First() )
					select c, note, currentProject );
			}
		}

		/// <summary>
		/// A topic is accepted if it has a comment list, a camera, or linked components; otherwise
		/// the whole import fails.
		/// </summary>
		private bool HasAnyTopicData( BcfTopic topic )
		{
			return HasNoteInformation( topic ) || HasComments( topic ) || HasSnapshots( topic ) ||
				   HasLinkedObjects( topic );
		}

		private bool HasNoteInformation( BcfTopic topic )
		{
			return topic.Markup != null && topic.Markup.Comment != null;
		}

		/// <summary>
		/// True only when some comment differs from the first; a single-comment topic gives false.
		/// </summary>
		private bool HasComments( BcfTopic topic )
		{
			return HasNoteInformation( topic ) && topic.Markup.Comment.Any( c => !c.Equals( topic.Markup.Comment.First() ) );
		}

		/// <summary>
		/// A snapshot needs visualization info with at least one camera, orthogonal or perspective.
		/// </summary>
		private static bool HasSnapshots( BcfTopic topic )
		{
			if ( topic.VisualizationInfo == null )
				return false;

			if ( topic.VisualizationInfo.OrthogonalCamera == null && topic.VisualizationInfo.PerspectiveCamera == null )
				return false;

			return true;
		}

		private bool HasLinkedObjects( BcfTopic topic )
		{
			if ( topic.VisualizationInfo == null || topic.VisualizationInfo.Components == null ||
				 topic.VisualizationInfo.Components.Length == 0 )
				return false;

			return true;
		}

		private Note AddNoteToProject( BcfTopic topic, Project currentProject )
		{
			var library = Projects.GetLibrary<Note>( currentProject );

			// An existing note is found by its short identifier matching the topic Guid. It is
			// returned untouched when the topic has no comment list, or when the note was created
			// later than the first comment's date. For example, a note created at 10:00 against a
			// first comment dated 09:00 is kept; one dated 11:00 gets the note updated.
			var note = library.FirstOrDefault( n => n.ShortIdentifier.Equals( topic.Markup.Topic.Guid ) );

			//If note is not found, or is found but is outdated then create a new Note or update the existing one.
			if ( note != null )
				if ( !HasNoteInformation( topic ) ||
					 HasNoteInformation( topic ) && note.Created > topic.Markup.Comment.First().Date )

					return note;

			// New notes get an identifier formatted from the note library name and the topic Guid,
			// plus the default note type from resources.
			if ( note == null )
				note = new Note
					{
					Identifier = Primitive.FormatIdentifier( Note.LibraryName, topic.Markup.Topic.Guid ),
					Type = Application.Current.FindStringResource( "NoteManagement.DefaultNoteType" )
					};

			// Both new and updated notes become public.
			note.IsPrivate = false;
				
			UpdateNote( note, topic, currentProject );

			library.Add( note );

			UpdateNoteLinkedObjects( note, topic );

			return note;
		}

		private void AddCommentsToProject( IEnumerable<Comment> bcfComments, Note note, Project currentProject )
		{
			// A BCF comment is skipped when a Comment with the same formatted identifier already
			// exists, so importing the same file again adds no duplicates.
			var comments = Projects.GetLibrary<Tekla.Reviewer.Primitives.Comment>( currentProject );

		    var newComments =
		        bcfComments.Where(comment => !comments.Where(c => c.Identifier.Equals(Primitive.FormatIdentifier(Tekla.Reviewer.Primitives.Comment.LibraryName, comment.Guid)))
                        .Any());

            foreach (var bcfComment in newComments)
            {
                // Authors are matched to persons by display name; an unknown author is added as a
                // new Person so the comment always has an owner.
                var person = ProjectData.Persons.FirstOrDefault(u => u.DisplayName.Equals(bcfComment.Author));

                if (person == null)
                    ProjectData.Persons.Add(person = new Person
                        {
                        DisplayName = bcfComment.Author
                        });

                var date = bcfComment.Date;

                // Local times are converted to UTC; Utc and Unspecified dates are kept as they
                // are.
                if (date.Kind == DateTimeKind.Local)
                    date = date.ToUniversalTime();

                var comment = new Tekla.Reviewer.Primitives.Comment
                    {
                    Identifier = Primitive.FormatIdentifier(Tekla.Reviewer.Primitives.Comment.LibraryName, bcfComment.Guid),
                    Owner = person.Identifier,
                    Text = bcfComment.Comment1
                    };

                comment.Created = date;

                comments.Add(comment);

                // Links the new comment to the note so it appears under that note.
                ProjectData.AddLink(LinkTypeNames.Comments, note.Identifier, comment.Identifier);
            }
		}

		/// <summary>
		/// Note fields are overwritten only when the topic has a comment list; the snapshot part
		/// runs whenever a camera exists.
		/// </summary>
		private void UpdateNote( Note note, BcfTopic topic, Project currentProject )
		{
			if ( HasNoteInformation( topic ) )
			{
				var bcfComment = topic.Markup.Comment.First();

				var person = ProjectData.Persons.FirstOrDefault(u => u.DisplayName.Equals(bcfComment.Author));

				if ( person == null )
					ProjectData.Persons.Add( person = new Person
					{
						DisplayName = bcfComment.Author
					} );

				var date = bcfComment.Date;

				if ( date.Kind == DateTimeKind.Local )
					date = date.ToUniversalTime();

				note.Text = bcfComment.Comment1;
				note.Owner = person.Identifier;
				note.Created = date;
				// A null title or verbal status keeps the note's current type or tags.
				note.Type = topic.Markup.Topic.Title ?? note.Type;
				note.Tags = bcfComment.VerbalStatus ?? note.Tags;
			}

			var camera = GetCamera( topic );

			if ( camera != null )
			{
				// The snapshot marks every part of every loaded model as visible; BCF component
				// visibility is not used here.
				var visibleParts = GetVisibleMarks();

				var snapshot = new Snapshot
				{
					Camera = camera,
					ClippingPlanes = GetClipPlanes( topic ).ToArray(),
					PartModels = visibleParts.Keys.ToArray(),
					VisibleParts = visibleParts.Values.ToArray(),
					PreviewImage = topic.Snapshot == null ? null : topic.Snapshot.Clone() as Bitmap
				};

				ProjectData.Snapshots.Add( snapshot );

				// A camera implies visualization info exists, so Lines can be read here; null
				// lines give no redline.
				var redline = GetRedline( camera, topic.VisualizationInfo.Lines );

				if ( redline != null )
				{
					Projects.GetLibrary<Redline>( currentProject ).Add( redline );
					ProjectData.SetRedlines( snapshot, new[] { redline } );
				}

				ProjectData.SetSnapshots( note, new[] { snapshot } );
			}
		}

		/// <summary>
		/// Part links come from authoring tool ids that hold the model-reference prefix. If none
		/// do, each component's IfcGuid is combined with every model file. For example, 2
		/// components and 3 model files give 6 identifiers.
		/// </summary>
		private void UpdateNoteLinkedObjects( Note note, BcfTopic topic )
		{
			if ( !HasLinkedObjects( topic ) )
				return;
			
			var identifiers =
				topic.VisualizationInfo.Components.Select( component => component.AuthoringToolId )
					.Where( identifier => identifier != null && identifier.Contains( "project://modelreferences/" ) )
					.ToList();

			if ( identifiers.Count == 0 )
				identifiers =
					topic.VisualizationInfo.Components.SelectMany(
						component => ProjectData.ModelFiles.Select( modelFile => modelFile.Identifier + "/" + component.IfcGuid ) )
						.ToList();

			ProjectData.UpdateLinks( LinkTypeNames.Parts, note.Identifier, identifiers );
		}

		/// <summary>
		/// Each plane becomes a ClipPlane with a normalized direction and a location in
		/// millimetres.
		/// </summary>
		private static IEnumerable<ClipPlane> GetClipPlanes( BcfTopic topic )
		{
			if ( topic.VisualizationInfo.ClippingPlanes == null )
				return Enumerable.Empty<ClipPlane>();

			return from plane in topic.VisualizationInfo.ClippingPlanes
				   select new ClipPlane
				   {
					   Direction = ToUnitVector( plane.Direction ),
					   Location = ToVector3( plane.Location )
				   };
		}

		private static Camera GetCamera( BcfTopic topic )
		{
			if ( !HasSnapshots( topic ) )
				return null;

			var orthogonal = topic.VisualizationInfo.OrthogonalCamera;
			var perspective = topic.VisualizationInfo.PerspectiveCamera;

			var projectionType = orthogonal != null ? ProjectionType.Orthogonal : ProjectionType.Perspective;
			// Location is scaled to millimetres, while up and direction are normalized.
			var location = ToVector3( orthogonal != null ? orthogonal.CameraViewPoint : perspective.CameraViewPoint );
			var up = ToUnitVector( orthogonal != null ? orthogonal.CameraUpVector : perspective.CameraUpVector );
			var direction = ToUnitVector( orthogonal != null ? orthogonal.CameraDirection : perspective.CameraDirection );
			// The orthogonal view-to-world scale goes to ViewScale, the perspective field of view to
			// ViewAngle (the exporter writes it from there). The orthogonal camera wins when both
			// are present.
			var camera = new Camera { ProjectionType = projectionType, Location = location, Up = up, Direction = direction };
			if ( orthogonal != null )
				camera.ViewScale = orthogonal.ViewToWorldScale;
			else
				camera.ViewAngle = perspective.FieldOfView;

			return camera;
		}

		private static IEnumerable<Segment3> GetSegments( IEnumerable<Line> lines )
		{
			return lines == null ? Enumerable.Empty<Segment3>() : lines.Select( ToSegment3 );
		}

		/// <summary>
		/// An empty line array still yields a redline, just one with no marks.
		/// </summary>
		private static Redline GetRedline( Camera camera, IEnumerable<Line> lines )
		{
			if ( lines == null )
				return null;

			return new Redline
				{
					Marks = GetSegments( lines ).ToArray(),
					Camera = camera
				};
		}

		/// <summary>
		/// The SortedList keeps keys and values in the same key order, so PartModels[i] pairs with
		/// VisibleParts[i] in the snapshot. A repeated model file identifier makes SortedList.Add
		/// throw.
		/// </summary>
		private SortedList<string, byte[]> GetVisibleMarks()
		{
			var result = new SortedList<string, byte[]>();

			foreach ( var model in ProjectData.ModelParts.LoadedModels )
				result.Add( model.ModelFile.Identifier, GetAllVisibleMask( model ).ToByteArray() );

			return result;
		}

		/// <summary>
		/// Builds one true bit per part, so the mask length equals the model's part count.
		/// </summary>
		private static BitArray GetAllVisibleMask( Model model )
		{
			var visibilities = model.Parts.Select( part => true );

			return new BitArray( visibilities.ToArray() );
		}

		private static UnitVector3 ToUnitVector( Direction source )
		{
			return new Vector3( source.X, source.Y, source.Z ).GetNormalized();
		}

		/// <summary>
		/// For example, 1.5 m becomes 1500 mm.
		/// </summary>
		private static Vector3 ToVector3( Tekla.Bcf.Point source )
		{
			//Convert meters to millimeters, which is Reviewer SI unit
			return new Vector3( source.X * 1000, source.Y * 1000, source.Z * 1000 );
		}

		/// <summary>
		/// Both endpoints go through ToVector3, so redline marks share the millimetre units of the
		/// camera location.
		/// </summary>
		private static Segment3 ToSegment3( Line source )
		{
			return new Segment3( ToVector3( source.EndPoint ), ToVector3( source.StartPoint ) );
		}

		#endregion

	}
}
