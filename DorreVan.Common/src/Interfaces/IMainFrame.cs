/*
 * Host contract a pillar reaches through IPillar.MainFrame: pillar activation by UID, the main
 * Window, message box, click tracking.
 */
using System.Windows.Input;
using System.Windows;

namespace DorreVan.Common.Interfaces
{
    public interface IMainFrame
    {
        void ActivatePillarByParam(string _pillar_uid, object _param);
        Window MainFrameHandle { get; }
        void CreateTrackingRecord(object sender, MouseButtonEventArgs args, object param, object parentWindow);
        DorreVan.Common.Utility.MessageBoxPanel AdvisorMessageBox
        {
            get;
        }
        void RedoBackButtons();
    }
}
