using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace RulesEngineLib
{
    // The content finder's types as its interop assembly declares them. The component behind
    // them, ContentCollectionClass, is outside code: its stand-in is stubs/RulesEngineLib.

    /// <summary>One piece of content: an update package.</summary>
    public interface Content
    {
        string ID { get; }
        string PackageID { get; }
        string Title { get; }
        string Description { get; }
    }

    /// <summary>The content of a file, counted from 1.</summary>
    public interface ContentCollection
    {
        int Count { get; }
        object this[int index] { get; }
        void LoadFromFile(string bstrFileName, int lFlags);
    }

    public delegate void _IHPContentFinderEvents_OnGetContentStatusEventHandler(int lStatus);
    public delegate void _IHPContentFinderEvents_OnGetContentCompleteEventHandler(ContentCollection pContents);
    public delegate void _IHPContentFinderEvents_OnIsCatalogAvailCompleteEventHandler(bool bAvailable);
    public delegate void _IHPContentFinderEvents_OnGetContentErrorEventHandler(int lError, string bstrDescription);

    /// <summary>The content finder's events, as the component raises them through its connection point.</summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IHPContentFinderEvents
    {
        void OnGetContentStatus(int lStatus);
        void OnGetContentComplete(ContentCollection pContents);
        void OnIsCatalogAvailComplete(bool bAvailable);
        void OnGetContentError(int lError, string bstrDescription);
    }

    /// <summary>The content finder's events as .NET events.</summary>
    public interface _IHPContentFinderEvents_Event
    {
        event _IHPContentFinderEvents_OnGetContentStatusEventHandler OnGetContentStatus;
        event _IHPContentFinderEvents_OnGetContentCompleteEventHandler OnGetContentComplete;
        event _IHPContentFinderEvents_OnIsCatalogAvailCompleteEventHandler OnIsCatalogAvailComplete;
        event _IHPContentFinderEvents_OnGetContentErrorEventHandler OnGetContentError;
    }

    /// <summary>The sink advised on the connection point: it hands each event to its one delegate.</summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IHPContentFinderEvents_SinkHelper : _IHPContentFinderEvents
    {
        public int m_dwCookie;
        public _IHPContentFinderEvents_OnGetContentStatusEventHandler m_OnGetContentStatusDelegate;
        public _IHPContentFinderEvents_OnGetContentCompleteEventHandler m_OnGetContentCompleteDelegate;
        public _IHPContentFinderEvents_OnIsCatalogAvailCompleteEventHandler m_OnIsCatalogAvailCompleteDelegate;
        public _IHPContentFinderEvents_OnGetContentErrorEventHandler m_OnGetContentErrorDelegate;

        public void OnGetContentStatus(int lStatus)
        {
            if (m_OnGetContentStatusDelegate != null) m_OnGetContentStatusDelegate(lStatus);
        }

        public void OnGetContentComplete(ContentCollection pContents)
        {
            if (m_OnGetContentCompleteDelegate != null) m_OnGetContentCompleteDelegate(pContents);
        }

        public void OnIsCatalogAvailComplete(bool bAvailable)
        {
            if (m_OnIsCatalogAvailCompleteDelegate != null) m_OnIsCatalogAvailCompleteDelegate(bAvailable);
        }

        public void OnGetContentError(int lError, string bstrDescription)
        {
            if (m_OnGetContentErrorDelegate != null) m_OnGetContentErrorDelegate(lError, bstrDescription);
        }
    }

    internal sealed partial class _IHPContentFinderEvents_EventProvider
    {
        /// <summary>
        /// Unadvises every sink and releases the connection point (Dispose calls it).
        /// </summary>
        private void Finalize()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    return;
                }
                foreach (_IHPContentFinderEvents_SinkHelper helper in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                }
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
