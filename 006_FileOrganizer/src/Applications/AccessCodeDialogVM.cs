/*
 * View model for a dialog that asks for an access code; accepting closes the open dialog host and
 * passes this view model as the result, so the caller can read AccessCode.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls;
using Microsoft.Practices.Prism.ViewModel;
using MaterialDesignThemes.Wpf;
using Grassland.Declarative;
using System.Windows;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland;

namespace FileOrganizer.Applications
{
    [QuickPropertyChanged]
    [AutoCommands]
    public class AccessCodeDialogVM : NotificationObject
    {
        [Required]
        [RaiseChanged]
        public string AccessCode { get; set; }

        [AutoCommand]
        public void Accept()
        {
            // A null target lets the routed command start from the element that has keyboard
            // focus.
            DialogHost.CloseDialogCommand.Execute(this, null);
        }

        private bool canAccept()
        {
            return true;
        }
    }
}
