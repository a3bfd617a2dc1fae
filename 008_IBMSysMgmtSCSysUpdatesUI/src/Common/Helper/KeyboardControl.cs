namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Helper
{
    /// <summary>
    /// The wizards' keyboard hook. A global Windows keyboard hook (user32) is not available
    /// under Mono, so starting and clearing it do nothing here.
    /// </summary>
    public class KeyboardControl
    {
        public void Hook_Start()
        {
        }

        public void Hook_Clear()
        {
        }
    }
}
