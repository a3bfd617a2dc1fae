namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity
{
    /// <summary>
    /// An object that PersistenceManager keeps in an XML file of its own.
    /// </summary>
    public interface IPersistence
    {
        /// <summary>
        /// Full path of the XML file that holds the object.
        /// </summary>
        string GetSerilizePath();
    }
}
