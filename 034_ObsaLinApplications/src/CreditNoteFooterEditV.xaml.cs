using ObsaLin.Applications;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

// تعريف مساحات الأسماء والمكتبات المستخدمة في البرنامج

namespace ObsaLin.Applications
{
    /// <summary>
    /// هذه الفئة تمثل واجهة المستخدم لتحرير تذييل ملاحظة الائتمان
    /// </summary>
    public partial class CreditNoteFooterEditV : UserControl

    {
        /// <summary>
        /// تهيئة واجهة المستخدم والاشتراك في حدث التحميل
        /// </summary>
        public CreditNoteFooterEditV()
        {
            InitializeComponent();
            Loaded += CreditNoteFooterEditV_Loaded;
        }

        /// <summary>
        /// عندما يتم تحميل واجهة المستخدم، يتم تحديد علامة التبويب المرئية
        /// </summary>
        private void CreditNoteFooterEditV_Loaded(object sender, RoutedEventArgs e)
        {
            // Collapse the whole tab control when every tab is hidden, so no empty tab strip is
            // left showing.
            if (tab.Items.OfType<TabItem>().All(x => x.Visibility == Visibility.Collapsed))
            {
                tab.Visibility = Visibility.Collapsed;
            }
            else if (tab.Items.OfType<TabItem>().Where(x => x.Visibility == Visibility.Visible).Any()) 
            {
                // Otherwise the first visible tab is selected, so a hidden tab is never the one
                // shown on load.
                tab.SelectedItem = tab.Items.OfType<TabItem>().Where(x => x.Visibility == Visibility.Visible).First();
            }


        }
    }
}
