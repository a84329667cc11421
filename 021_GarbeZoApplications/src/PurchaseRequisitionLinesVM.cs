/*
 * Holds the view models for the lines of one PurchaseRequisition. Setting Model rebuilds the list
 * from the requisition's lines in Order sequence. Each new line is added both to Model.Lines and
 * to the bound collection, and it gets one view and view model pack for each entry in extensions.
 * Remove, up and down renumber lines afterwards, and ShowWindow and CloseWindow pass their actions
 * on to the extensions. Model must be set before any add or create call, because addLine reads
 * Model.Lines.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Applications;
using GarbeZo.Common;
using Grassland.Applications;
using Grassland.Infrastructure.Navigation;
using Grassland.Declarative;

namespace GarbeZo.Applications
{
    [QuickPropertyChanged]
    public class PurchaseRequisitionLinesVM : Microsoft.Practices.Prism.ViewModel.NotificationObject, INotifyPropertyChangedAmendment
    {
        private PurchaseRequisition model;

        [Dependency]
        public ProductSearchVM ProductSearch { get; set; }
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }

        [RaiseChanged]
        public ObservableCollection<PurchaseRequisitionLineVM> PurchaseRequisitionLines { get; set; }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }

        public PurchaseRequisition Model
        {
            get { return model; }
            set
            {
                model = value;
                // A fresh collection replaces the old one, so views bound to it get the new
                // instance through the property's change notice.
                PurchaseRequisitionLines = new ObservableCollection<PurchaseRequisitionLineVM>();
                model.Lines.OrderBy(x => x.Order).ToList().ForEach(x => addLine(x));
                this.RaisePropertyChanged(() => Model);
            }
        }

        private DelegateCommand addCommand;
        public ICommand AddCommand
        {
            get { return addCommand ?? (addCommand = new DelegateCommand(Add)); }
        }
        public void Add()
        {
            addLine();
        }
        private PurchaseRequisitionLineVM addLine()
        {
            // The new number is one more than the count of numbered lines. For example, lines
            // numbered 1 and 2 plus one unnumbered line give 3.
            var line = new PurchaseRequisitionLine
            {
                No = Model.Lines.Count(x => x.No.HasValue) + 1
            };
            return addLine(line);
        }
        private PurchaseRequisitionLineVM addLine(PurchaseRequisitionLine line)
        {
            Model.Lines.Add(line);
            var lineVM = new PurchaseRequisitionLineVM(line);
            PurchaseRequisitionLines.Add(lineVM);
            // create extension viewmodels
            extensions.ToList().ForEach(x =>
            {
                // Item2 must resolve from the container to an ILineExtension, and Item1 must be a
                // FrameworkElement with a public parameterless constructor, because both are
                // dereferenced right after.
                var pack = new LineExtensionPack
                {
                    ViewModel = Container.Resolve(x.Payload.Item2) as ILineExtension,
                    View = Activator.CreateInstance(x.Payload.Item1) as FrameworkElement,
                };
                pack.View.DataContext = pack.ViewModel;
                pack.ViewModel.Controller = x;
                // Each extension gets both the whole requisition and this line's view model.
                pack.ViewModel.SetModel(Model, lineVM);
                lineVM.Extensions.Add(pack);
            });
            return lineVM;
        }
        public PurchaseRequisitionLineVM CreateLine(Product product)
        {
            // With a null product this still gives a blank line with quantity 1.
            var line = addLine();
            if (product != null)
            {
                // ProductId is set before SelectedProduct, whose setter then copies the code,
                // name, unit and price.
                line.Model.ProductId = product.Id;
                line.SelectedProduct = product;
            }
            line.Model.Quantity = 1;
            return line;
        }

        public PurchaseRequisitionLineVM CreateLine(Stock stockWithProduct)
        {
            var line = addLine();
            // stockWithProduct.Product must not be null here.
            line.Model.ProductId = stockWithProduct.Product.Id;
            line.SelectedProduct = stockWithProduct.Product;
            // Quantity changes only when the stock has serials. It goes from null to 1, or up by
            // one if the new line already has a value. Without serials it stays as the new line
            // left it.
            if (stockWithProduct.Serials != null && stockWithProduct.Serials.Any())
            {
                if (line.Model.Quantity != null)
                {
                    line.Model.Quantity += 1;
                }
                else
                {
                    line.Model.Quantity = 1;
                }
            }
            return line;
        }


        private DelegateCommand<PurchaseRequisitionLineVM> removeCommand;
        public ICommand RemoveCommand
        {
            get { return removeCommand ?? (removeCommand = new DelegateCommand<PurchaseRequisitionLineVM>(Remove, CanRemove)); }
        }
        /// <summary>
        /// After removal, numbered lines are renumbered 1..n in list sequence. Unnumbered lines
        /// keep a null No. For example, numbers 1,2,3 with 2 removed become 1,2.
        /// </summary>
        internal void Remove(PurchaseRequisitionLineVM item)
        {
            this.PurchaseRequisitionLines.Remove(item);
            // The model line is removed as well, so the requisition and the list stay in step.
            this.Model.Lines.Remove(item.Model);
            var numberedLines = this.PurchaseRequisitionLines.Select(x => x.Model).Where(x => x.No.HasValue).ToList();
            numberedLines.ForEach(x =>
            {
                // The index comes from the filtered list, so unnumbered lines take no number.
                x.No = numberedLines.IndexOf(x) + 1;
            });
        }

        [AutoCommand]
        private void removeMultiple(IList item)
        {
            if (item == null)
                return;
            // The matching lines are copied first, so removing lines does not change the sequence
            // being walked. Entries that are not line view models are ignored.
            var items = item.OfType<PurchaseRequisitionLineVM>().ToList();
            items.ForEach(x => { Remove(x); });
        }
        private bool CanRemove(PurchaseRequisitionLineVM item)
        {
            // Any non-null line can be removed.
            return item != null;
        }


        public PurchaseRequisitionLineVM SelectedLine { get; set; }

        /// <summary>
        /// Each entry yields one extension pack per line created afterwards.
        /// </summary>
        private List<LineExtension> extensions = new List<LineExtension>();


        public PurchaseRequisitionLinesVM()
        {
        }

        private Action<object> showWindow;
        public Action<object> ShowWindow
        {
            get { return showWindow; }
            // Only the extensions present now get the action, and a null value leaves them
            // unchanged.
            set { showWindow = value; if (showWindow != null) extensions.ToList().ForEach(x => { x.ShowActionWindow = showWindow; }); }
        }
        private Action closeWindow;
        public Action CloseWindow
        {
            get { return closeWindow; }
            set { closeWindow = value; if (closeWindow != null) extensions.ToList().ForEach(x => { x.CloseActionWindow = closeWindow; }); }
        }

        private DelegateCommand<PurchaseRequisitionLineVM> upCommand;
        public ICommand UpCommand
        {
            get
            {
                return upCommand ?? (upCommand = new DelegateCommand<PurchaseRequisitionLineVM>(up, canUp));
            }
        }

        private void up(PurchaseRequisitionLineVM item)
        {
            var index = this.PurchaseRequisitionLines.IndexOf(item);
            // canUp keeps index 0 from moving.
            this.PurchaseRequisitionLines.Move(index, index - 1);
            PurchaseRequisitionLines.ToList().ForEach(x => x.Model.No = this.PurchaseRequisitionLines.IndexOf(x) + 1);
        }

        private bool canUp(PurchaseRequisitionLineVM item)
        {
            return item != null && this.PurchaseRequisitionLines.IndexOf(item) != 0;
        }

        private DelegateCommand<PurchaseRequisitionLineVM> downCommand;
        public ICommand DownCommand
        {
            get
            {
                return downCommand ?? (downCommand = new DelegateCommand<PurchaseRequisitionLineVM>(down, canDown));
            }
        }

        private void down(PurchaseRequisitionLineVM item)
        {
            var index = this.PurchaseRequisitionLines.IndexOf(item);
            // canDown keeps the last line from moving.
            this.PurchaseRequisitionLines.Move(index, index + 1);
            PurchaseRequisitionLines.ToList().ForEach(x => x.Model.No = this.PurchaseRequisitionLines.IndexOf(x) + 1);
        }

        private bool canDown(PurchaseRequisitionLineVM item)
        {
            // The last index is Count - 1.
            return item != null && this.PurchaseRequisitionLines.IndexOf(item) != this.PurchaseRequisitionLines.Count - 1;
        }
    }
}
