/*
 * Declares the contracts that menu, action, form and line extensions implement to receive their
 * model or view model, plus the kinds of filter a list top bar can offer.
 */
using Grassland.Declarative;
using System;

namespace Grassland.Applications
{
    public interface IMenuExtension
    {
        void SetViewModel<T>(T model);
    }

    public interface IActionExtension
    {
        void SetViewModel<T>(T model);
    }

    public interface IFormExtension
    {
        void SetModel<T>(T model);

        void SavingModel<T>(T model);

        void ModelSaved<T>(T model);

        String ViewName { get; }
    }

    public interface IFormViewModelExtension : IFormExtension
    {
        void SetViewModel<T>(T model);
    }

    public interface ILineExtension
    {

        /// <summary>
        /// Gives the extension both the parent model and the line it edits; changes then arrive
        /// through LinePropertyChanged and ModelPropertyChanged.
        /// </summary>
        void SetModel<TParent, TLine>(TParent model, TLine line);

        void LinePropertyChanged(object line, String propertyName);

        void ModelPropertyChanged(String propertyName);

        bool Validate();

        Object Controller { get; set; }
    }

    public enum ListTopBarFilterType
    {
        /// <summary>
        /// The values are set explicitly, so each name keeps its number even if the members are
        /// reordered.
        /// </summary>
        Text = 0,
        DatePicker = 1,
        Select = 2,
        Toggle = 3,
        Entity = 4
    }

}
