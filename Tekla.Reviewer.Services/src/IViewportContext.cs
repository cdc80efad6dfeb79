/*
 * State of a viewport: the camera, projection and render mode flags, all entities both unsorted
 * and sorted by identifier, and observable sets of the visible entities, markups, selected items
 * and highlighted items. Property changes are announced through INotifyPropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Tekla.WPF;

namespace Tekla.Reviewer.Services
{
    public interface IViewportContext : ISelectableItemIndex, ISelectableEntityIndex, ISelectableMarkupIndex, INotifyPropertyChanged
    {
        ViewportCamera Camera { get; set; }

        bool IsPerspective { get; set; }

        bool IsOrthogonal { get; set; }

        bool IsSolid { get; set; }

        bool IsTransparent { get; set; }

        bool IsWireframe { get; set; }

        bool IsGhost { get; set; }

        bool IsHidden { get; set; }

        IEnumerable<ISelectableEntity> Entities { get; }
        
        IEnumerable<ISelectableEntity> EntitiesSortedByIdentifier { get; }

        IObservableSet<ISelectableEntity> VisibleEntities { get; }

        IObservableSet<ISelectableMarkup> Markups { get; }

        IObservableSet<ISelectableItem> SelectedItems { get; }

        IObservableSet<ISelectableItem> HighlightedItems { get; }
    }
}
