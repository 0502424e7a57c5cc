using System.Windows;

namespace IDAccess1500Demo
{
    public partial class App : Application
    {
    }
}
