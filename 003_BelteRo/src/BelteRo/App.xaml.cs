using System.Windows;
using MahApps.Metro;

namespace BelteRo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
	{
	}
}
