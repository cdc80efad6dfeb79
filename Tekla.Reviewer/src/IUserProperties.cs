using System;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Per-user, per-project settings and read marks. Save takes no project, so it writes to the
    /// project given to the last Load. Load must come first, and IsLoaded tells whether it has.
    /// </summary>
    public interface IUserProperties
    {

        /// <summary>
        /// Mark the primitive object as read.
        /// </summary>
        /// <param name="item"></param>
        void SetRead(Primitive item);

        /// <summary>
        /// Gets the read condition of the Primitive object.
        /// <param name="item"></param>
        /// </summary>
        /// <returns><value>true</value> if the primitive object is marked else <value>false</value></returns>
        bool IsRead(Primitive item);

        /// <summary>
        /// Called when loading a project
        /// </summary>
        void Load(Project project, ErrorHandlerCallback<string> errorHandler = null);

        /// <summary>
        /// Saves the associated properties of a project.
        /// </summary>
        void Save(ErrorHandlerCallback<string> errorHandler = null);

        /// <summary>
        /// Unloads the current project
        /// </summary>
        void UnloadProject();

        /// <summary>
        /// Indicates the project is loaded or not.
        /// </summary>
        /// <returns>IsLoaded.</returns>
        bool IsLoaded { get; }

        /// <summary>
        /// Indicates to visible new assigned conflicts
        /// </summary>
        /// <returns><value>true</value> if new conflicts are visible; otherwise, <value>false</value>.</returns>
        bool NewConflictsVisible {
          get; set;
        }

        /// <summary>
        /// Indicates to visible pending conflicts
        /// </summary>
        /// <returns><value>true</value> if pending conflicts are visible; otherwise, <value>false</value>.</returns>
        bool PendingConflictsVisible
        {
          get; set;
        }

        /// <summary>
        /// Indicates to visible assigned conflicts
        /// </summary>
        /// <returns><value>true</value> if assigned are visible; otherwise, <value>false</value>.</returns>
        bool AssignedConflictsVisible
        {
          get; set;
        }

        /// <summary>
        /// Indicates to visible critical conflicts
        /// </summary>
        /// <returns><value>true</value> if critical conflicts are visible; otherwise, <value>false</value>.</returns>
        bool CriticalConflictsVisible
        {
           get; set;
        }

        /// <summary>
        /// Indicates to visible resolved conflicts
        /// </summary>
        /// <returns><value>true</value> if resolved conflicts are visible; otherwise, <value>false</value>.</returns>
        bool ResolvedConflictsVisible
        {
           get; set;
        }

        /// <summary>
        /// Indicates to visible ignored conflicts
        /// </summary>
        /// <returns><value>true</value> if ignored conflicts are visible; otherwise, <value>false</value>.</returns>
        bool IgnoredConflictsVisible
        {
           get; set;
        }

        /// <summary>
        /// Fired when a Primitive object is marked as read.
        /// </summary>
        event EventHandler<EventArgs<Primitive>> PrimitiveRead;

        /// <summary>
        /// Indicates to Slideshow interval settings
        /// </summary>
        /// <returns><value>number</value> of seoconds between each elements</returns>
        double SlideShowInterval {
          // Measured in seconds. A double allows fractional intervals.
          get;
          set;
        }

        /// <summary>
        /// Indicates animation speed between elements
        /// </summary>
        /// <returns><value>number</value> of animation speed in miliseconds between each elements</returns>
        double SlideShowAnimationSpeed
        {
          // Measured in milliseconds, unlike SlideShowInterval, which is in seconds. Convert
          // before combining the two.
          get;
          set;
        }

        /// <summary>
        /// Indicates to slideshow play in fullscreen or modelapplication size
        /// </summary>
        /// <returns><value>true</value> if fullscreen slideshow</returns>
        bool FullScreenSlideShow
        {
          get;
          set;
        }
    }

}
