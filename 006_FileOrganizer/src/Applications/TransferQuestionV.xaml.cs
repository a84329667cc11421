/*
 * Code-behind for the transfer question view. It receives its TransferQuestionVM through the
 * constructor and sets it as the DataContext after InitializeComponent.
 */
using FileOrganizer.Applications;
using System.Windows;
using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// TransferQuestionV.xaml 的交互逻辑
    /// </summary>
    public partial class TransferQuestionV : UserControl
    {
        public TransferQuestionV(TransferQuestionVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
