using System.Reflection;
using System.Windows;

namespace IDAccess1500Demo.Controls
{
    /// <summary>
    /// Shows the program's name and version, read from its assembly.
    /// </summary>
    public partial class Info : Window
    {
        public Info()
        {
            InitializeComponent();
            AssemblyName assembly = Assembly.GetExecutingAssembly().GetName();
            lblName.Content = assembly.Name;
            lblVersion.Content = "Version " + assembly.Version;
        }
    }
}
