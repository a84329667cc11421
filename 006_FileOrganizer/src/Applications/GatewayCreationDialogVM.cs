/*
 * Dialog view model holding a gateway's source, required name and description. Create closes the
 * enclosing MaterialDesign DialogHost and passes this view model as the command parameter.
 */
using Grassland.Declarative;
using MaterialDesignThemes.Wpf;
using Microsoft.Practices.Prism.ViewModel;
using System.ComponentModel.DataAnnotations;

namespace FileOrganizer.Applications
{
    [AutoCommands, QuickPropertyChanged]
    public class GatewayCreationDialogVM : NotificationObject
    {
        [RaiseChanged]
        public string Source { get; set; }
        [Required, RaiseChanged]
        public string Name { get; set; }
        [RaiseChanged]
        public string Description { get; set; }

        [AutoCommand]
        public void Create()
        {
            DialogHost.CloseDialogCommand.Execute(this, null);
        }
        bool canCreate()
        {
            // False for a null or empty Name; a name made only of spaces still returns true.
            return !string.IsNullOrEmpty(Name);
        }
    }
}
