// Stand-in for the Steema TeeChart charting library, which no package registry here serves.
// Form1 only declares fields of these types; none is created, so the classes are empty.
namespace Steema.TeeChart
{
    public class TChart { }

    public class Commander { }

    public class Editor { }
}

namespace Steema.TeeChart.Styles
{
    public class FastLine { }
}
