using System.Windows;

namespace MyScanForDesktop
{
    public static class ShowAlertMessage
    {
        /// <summary>
        /// owner 위에 알림창(AlertWindow)으로 메세지를 보여준다.
        /// </summary>
        public static void ShowMessage(Window owner, string message)
        {
            new AlertWindow(owner).ShowDialog(message);
        }
    }
}
