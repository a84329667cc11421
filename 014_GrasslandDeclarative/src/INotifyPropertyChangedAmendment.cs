using System.ComponentModel;

namespace Grassland.Declarative
{
    /// <summary>
    /// How the notifying setters reach a class: OnPropertyChanged is the class's hook for a
    /// changed property, NotifyPropertyChanged raises its PropertyChanged event.
    /// </summary>
    public interface INotifyPropertyChangedAmendment
    {
        void OnPropertyChanged(string propertyName);

        void NotifyPropertyChanged(PropertyChangedEventArgs args);
    }

    /// <summary>
    /// Marks a class whose XCommand properties are built by CommandAmender.
    /// </summary>
    public interface IAutoCommandAmendment
    {
    }
}
