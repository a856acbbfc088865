using System.Windows;

namespace syraVo.Tools.SqlQuery2Excel.Client
{
    public partial class App : Application
    {
    }
}
