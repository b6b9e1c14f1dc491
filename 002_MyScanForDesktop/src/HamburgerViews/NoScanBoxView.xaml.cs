using System.Windows.Controls;

namespace MyScanForDesktop.HamburgerViews
{
    /// <summary>
    /// 등록된 스캔함이 없을 때의 화면.
    /// </summary>
    public partial class NoScanBoxView : UserControl
    {
        public NoScanBoxView()
        {
            InitializeComponent();
        }
    }
}
