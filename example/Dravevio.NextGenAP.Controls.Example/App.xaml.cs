using System.Windows;

namespace Dravevio.NextGenAP.Controls.Example
{
    /// <summary>
    /// The example application: it shows the <see cref="MainWindow"/>.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
