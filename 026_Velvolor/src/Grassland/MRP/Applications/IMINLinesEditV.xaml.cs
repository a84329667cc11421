/*
 * Keeps the editable line list of an issue note in step with the note's own line collection.
 * Assigning Model builds one IMINLineVM per domain line, sorted by Order. Adding and removing a
 * line change both collections together. Line numbers in No are kept dense: a new line takes the
 * count of numbered lines plus one, and removal renumbers the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using System.Windows.Controls;
using Grassland.Infrastructure;
using System.Collections.ObjectModel;
using Grassland.Enterprise.Applications;
using Grassland.Declarative;
using Microsoft.Practices.Prism.Events;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// IMINLinesEditV.xaml 的交互逻辑
    /// </summary>
    public partial class IMINLinesEditV : UserControl
    {
        public IMINLinesEditV()
        {
            InitializeComponent();
        }
    }

    [QuickPropertyChanged]
    public class IMINLinesVM : ChildLinesVM<IMINLineVM>, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Backing field for the Model property. That property hides the base Model, so code that
        /// holds this object as its base type still sees the base property.
        /// </summary>
        private IndirectMaterialIssueNote model;

        [Dependency]
        public ICollectionService<StockUnit> StockUnits { get; set; }
        [Dependency]
        public ItemSearchVM RawMaterialSearch { get; set; }

        public new IndirectMaterialIssueNote Model
        {
            get { return model; }
            set
            {
                model = value;
                // The setter dereferences the note, so a null model cannot be assigned. Each
                // assignment replaces the Lines collection, and any earlier line view models are
                // dropped.
                Lines = new ObservableCollection<IMINLineVM>(model.IndirectMaterialIssueNoteLines.Select(x => new IMINLineVM(x, StockUnits)).OrderBy(x => x.Model.Order));
                RaisePropertyChanged<IndirectMaterialIssueNote>(() => Model);
            }
        }

        protected override void add()
        { addLine(); }
        protected override void Remove(IMINLineVM item)
        {
            // The line is removed from both the visible list and the note's collection, so it is
            // not saved with the note.
            Lines.Remove(item);
            Model.IndirectMaterialIssueNoteLines.Remove(item.Model);
            // Remaining numbered lines are renumbered 1..n in list sequence, so Nos 1,2,3 become
            // 1,2 after removing 2. Lines without a No stay unnumbered.
            var numberedLines = Lines.Select(x => x.Model).Where(x => x.No.HasValue).ToList();
            numberedLines.ForEach(x => x.No = numberedLines.IndexOf(x) + 1);
        }

        private IMINLineVM addLine()
        {
            // For example, with three numbered lines and one unnumbered line, the new line gets No
            // 4.
            IndirectMaterialIssueNoteLine line = new IndirectMaterialIssueNoteLine() { No = Model.IndirectMaterialIssueNoteLines.Count(x => x.No.HasValue) + 1};
            Model.IndirectMaterialIssueNoteLines.Add(line);
            // The new line view model shares the same domain line object that was just added to
            // the note.
            IMINLineVM viewLine = new IMINLineVM(line, StockUnits);
            Lines.Add(viewLine);
            return viewLine;
        }
        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }
    }
}
