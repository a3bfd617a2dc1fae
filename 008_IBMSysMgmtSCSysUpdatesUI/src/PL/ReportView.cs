/*
 * Holds one report row for the UI: a machine type, its product family, an update count kept as
 * text, and the list of UpdateView entries for that machine. Its members are plain get/set pairs
 * with no checks, so any of them may be null.
 */
using System.Collections.Generic;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;

namespace IBM.SysMgmt.SC.SysUpdates.UI.PL
{
    public class ReportView
    {
        private string _machineType;
        private string _productFamily;        
        private string _updateCount;
        private List<UpdateView> _upDateList;

        public string MachineType
        {
            get { return _machineType; }
            set { _machineType = value; }
        }
        public string ProductFamily
        {
            get { return _productFamily; }
            set { _productFamily = value; }
        }
        public string UpdateCount
        {
            get { return _updateCount; }
            set { _updateCount = value; }
        }
        public List<UpdateView> upDateList
        {
            get { return _upDateList; }
            set { _upDateList = value; }
        }
        
    }
}
