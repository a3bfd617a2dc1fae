namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Helper
{
    /// <summary>
    /// Stand-in for the wizards' keyboard hook: a global Windows keyboard hook (user32) that
    /// Mono does not offer. Starting and clearing it do nothing here.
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
