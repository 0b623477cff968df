using System.Windows;

namespace Generators
{
    public partial class App : Application
    {
    }
}
