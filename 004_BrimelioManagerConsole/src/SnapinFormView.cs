using Microsoft.ManagementConsole;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// The root node's form view; SnapinControl takes the snap-in's console from it.
    /// </summary>
    public class SnapinFormView : FormView
    {
    }
}
