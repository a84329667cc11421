/*
 * Bindable settings models. SettingsModel holds a name, destination path and web-access flag.
 * GroupSettingModel holds how files are grouped. Its Show… properties are computed from GroupBy
 * and DateTimeSelection, and those two setters raise change notices for them so bound visibility
 * updates.
 */
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Declarative;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace FileOrganizer.Applications
{
    [QuickPropertyChanged]
    public partial class SettingsModel : NotificationObject, INotifyPropertyChangedAmendment
    {
        public int Id { get; set; }
        [RaiseChanged]
        public string Name { get; set; }
        [RaiseChanged]
        public string DestinationPath { get; set; }

        [RaiseChanged]
        public bool WebAccess { get; set; }

        [KeepPropertyNotifyChanged]
        public virtual void OnPropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }
    }

    [QuickPropertyChanged]
    public partial class GroupSettingModel : NotificationObject, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Plain property; setting it raises no change notification.
        /// </summary>
        public int Id { get; set; }

        [Display(Description = "Name for Reference")]
        [RaiseChanged]
        public string ReferenceName { get; set; }

        /// <summary>
        /// The listed names are the computed properties that read GroupBy, so views re-query them
        /// whenever grouping changes.
        /// </summary>
        [RaiseChanged("ShowDateTimeSelection", "ShowFileOptionSelection", "ShowReferenceName")]
        public GroupBy GroupBy { get; set; }
        
        [RaiseChanged]
        [Display(Description = "Custom format here...")]
        public string Format { get; set; }

        [RaiseChanged("ShowCustomFormat")]
        public DateTimeSelection DateTimeSelection { get; set; }

        [RaiseChanged]
        public FileOptionSelection FileOptionSelection { get; set; }

        /// <summary>
        /// True for either time-based grouping, e.g. DropTime or UserTime; File and Reference
        /// grouping hide it.
        /// </summary>
        public bool ShowDateTimeSelection { get { return GroupBy == GroupBy.DropTime || GroupBy == GroupBy.UserTime; } }

        public bool ShowFileOptionSelection { get { return this.GroupBy == GroupBy.File; } }

        public bool ShowReferenceName { get { return this.GroupBy == GroupBy.Reference; } }

        /// <summary>
        /// Depends only on DateTimeSelection, so it is announced from that property's setter, not
        /// from GroupBy.
        /// </summary>
        public bool ShowCustomFormat { get { return this.DateTimeSelection == DateTimeSelection.Custom; } }

        [KeepPropertyNotifyChanged]
        public virtual void OnPropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }
    }
}
