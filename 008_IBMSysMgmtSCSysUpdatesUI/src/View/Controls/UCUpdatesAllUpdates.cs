using System.Windows.Forms;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Pane of the All Updates tree node; the updates themselves are shown per machine type.
    /// </summary>
    public class UCUpdatesAllUpdates : UserControl
    {
    }
}
