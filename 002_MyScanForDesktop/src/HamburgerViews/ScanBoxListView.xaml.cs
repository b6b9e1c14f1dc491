/*
 * Binds the caller's scan box collection itself as ItemsSource, so later adds and removals in that
 * ObservableCollection appear in the list without further calls.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace MyScanForDesktop.HamburgerViews
{
    /// <summary>
    /// 등록된 스캔함 목록 화면.
    /// </summary>
    public partial class ScanBoxListView : UserControl
    {
        public ScanBoxListView(ObservableCollection<ScanBoxModel> scanBoxList)
        {
            InitializeComponent();
            ListView_ScanBox.ItemsSource = scanBoxList;
        }
    }
}
