/*
 * A popup that keeps a bindable reference to a DataGrid and exposes the thumb declared in its
 * markup, so outside code can react when the user drags that thumb.
 */
using System;
using Microsoft.Practices.Prism.Interactivity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Grassland.Infrastructure
{
    /// <summary>
    /// DataGridPopUpTool.xaml 的交互逻辑
    /// </summary>
    public partial class DataGridPopUpTool : Popup
    {
        public static readonly DependencyProperty TargetDataGridProperty =
            DependencyProperty.Register("TargetDataGrid", typeof(DataGrid), typeof(DataGridPopUpTool),
                new UIPropertyMetadata(null));

        public Thumb MoveHandler
        {
            get { return moveHandler; }
        }

        public DataGrid TargetDataGrid
        {
            get { return (DataGrid) GetValue(TargetDataGridProperty); }
            set { SetValue(TargetDataGridProperty, value); }
        }

        private Thumb moveHandler;
        public event Action<DragDeltaEventArgs> DragDelta;

        public DataGridPopUpTool()
        {
            InitializeComponent();
            // The generated thumb field is set only by InitializeComponent, so the copy must be
            // taken after that call; taken earlier, MoveHandler would stay null.
            moveHandler = this.thumb;
        }
    }
}
