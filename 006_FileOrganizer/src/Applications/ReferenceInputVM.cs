/*
 * Holds input state for entering a reference: the search helper, the chosen suggestion, a display
 * name, the reference text and a key.
 */
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Microsoft.Practices.ServiceLocation;
using FileOrganizer.Domains.DTO;
using FileOrganizer.Domains;
using System.ComponentModel.DataAnnotations;
using Grassland.Declarative;

namespace FileOrganizer.Applications
{
    [QuickPropertyChanged]
    public partial class ReferenceInputVM : NotificationObject, INotifyPropertyChangedAmendment
    {
        public ReferenceSuggestionSearchEntityVM ReferenceSuggestionSearch { get; set; }

        public ReferenceSuggestionDTO SelectedReference { get; set; }

        private string referenceName;
        /// <summary>
        /// Raises its change notification by hand through Prism's expression overload rather than
        /// through a [RaiseChanged] attribute.
        /// </summary>
        public string ReferenceName { get { return this.referenceName; } set { this.referenceName = value; this.RaisePropertyChanged(()=>ReferenceName); } }
        /// <summary>
        /// Declares a 50-character limit for DataAnnotations validation; the setter itself does not
        /// enforce it.
        /// </summary>
        [MaxLength(50)]
        [RaiseChanged]
        public string Reference { get; set; }
        [KeepPropertyNotifyChanged]
        public virtual void OnPropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }
        public string Key { get; set; }
    }
}
