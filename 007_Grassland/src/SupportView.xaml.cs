/*
 * A window bound to the support view model. It closes itself when the view model raises
 * RequestClose. Once closed, it publishes ShowErrorDrawingCanvasEvent with false and
 * DrawingMode.Rectangle through the event aggregator.
 */
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using System;
using System.Windows;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;

namespace Grassland
{
    /// <summary>
    /// SupportView.xaml 的交互逻辑
    /// </summary>
    public partial class SupportView : Window
    {
        [Dependency]
        public IEventAggregator EventManager { get; set; }

        public SupportView(SupportViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.RequestClose += viewModel_RequestClose;
            Closed += SupportView_Closed;
        }

        private void SupportView_Closed(object sender, EventArgs e)
        {
            // EventManager is filled by property injection, not by the constructor, and it is used
            // only here, after construction.
            EventManager.GetEvent<ShowErrorDrawingCanvasEvent>().Publish(new Tuple<bool, DrawingMode>(false, DrawingMode.Rectangle));
        }

        void viewModel_RequestClose()
        {
            Close();
        }
    }
}
