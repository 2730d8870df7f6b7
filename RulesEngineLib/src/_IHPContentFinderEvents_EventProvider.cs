/*
 * Every handler added to one of the four events gets its own sink helper. The helper is advised on
 * the component's connection point and keeps the returned cookie together with that one delegate.
 * The connection point is looked up lazily on the first add. Removing a handler finds the first
 * helper whose delegate is equal, unadvises its cookie and drops the helper. When that was the
 * last helper, the connection point is released and both it and the list are reset, so a later add
 * looks it up again.
 */
namespace RulesEngineLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Runtime.InteropServices.ComTypes;

    internal sealed partial class _IHPContentFinderEvents_EventProvider :
        _IHPContentFinderEvents_Event, IDisposable
    {
        #region Private data members

        // Reference to the connection point container which is passed in at the constructor.
        IConnectionPointContainer m_ConnectionPointContainer;

        // The helper list that contains the event sinks.
        ArrayList m_aEventSinkHelpers;

        // The connection point on which to Advise\Unadvise events.
        IConnectionPoint m_ConnectionPoint;

        #endregion
        #region IDisposable implementation

        /// <summary>
        /// Dispose calls Finalize directly and then GC.SuppressFinalize, so the garbage collector
        /// will not call the finalizer again later for this object.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            GC.SuppressFinalize(this);
        }

        #endregion
        #region Private helper methods

        // Initializes the connection point.
        private void Init()
        {
            IConnectionPoint tmpConnectionPoint = null;
            // This interface ID is passed to FindConnectionPoint to choose which of the
            // container's connection points the sink helpers are advised on.
            Guid tmpIID = new Guid(new byte[] { 0xA8, 0x36, 0x45, 0xDF, 0x2D, 0xBF, 0x34, 0x48, 0xA4, 0x54, 0x8F, 0xAD, 0x9B, 0x12, 0x00, 0x05 });
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpIID, out tmpConnectionPoint);
            // The out value is copied into the field only after FindConnectionPoint returns, so a
            // throwing lookup leaves m_ConnectionPoint null and the next add tries again.
            m_ConnectionPoint = tmpConnectionPoint;
            // Init builds a fresh, empty list each time it runs. The adds call it only while
            // m_ConnectionPoint is null, which is also when the list has been reset to null.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        #endregion
        #region _IHPContentFinderEvents_Event Members

        // Adds the specified delegate to the event.
        public event _IHPContentFinderEvents_OnGetContentStatusEventHandler OnGetContentStatus
        {
            add
            {
                // Locking the provider serializes adds and removes across all four events, because
                // they share one helper list and one connection point.
                lock (this)
                {
                    // m_ConnectionPoint is null both before the first add and after the last
                    // handler has been removed, so this check covers first use as well as
                    // reconnecting.
                    if (m_ConnectionPoint == null)
                        Init();

                    // Each handler gets a separate helper, so each has its own advise cookie and
                    // can be unadvised without affecting the others.
                    _IHPContentFinderEvents_SinkHelper eventSinkHelper = new _IHPContentFinderEvents_SinkHelper();
                    int cookie = 0;

                    // Advise runs before the helper is stored. If it throws, the list is left
                    // unchanged and no cookie is recorded.
                    m_ConnectionPoint.Advise(eventSinkHelper, out cookie);

                    eventSinkHelper.m_dwCookie = cookie;
                    // Only this event's delegate is assigned on the helper, which is what lets the
                    // matching remove accessor find it for this event alone.
                    eventSinkHelper.m_OnGetContentStatusDelegate = value;

                    m_aEventSinkHelpers.Add(eventSinkHelper);
                }
            }

            // Before any add, or after the last removal, the list is null and removing a handler
            // does nothing.
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        // key holds the count taken before the removal, so key <= 1 below means
                        // this helper was the only one left. Example: with two handlers on any of
                        // the events, key is 2 and the first removal keeps the connection; the
                        // second removal sees key 1 and releases it.
                        int key = m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < key)
                        {
                            while (true)
                            {
                                _IHPContentFinderEvents_SinkHelper eventSinkHelper = (_IHPContentFinderEvents_SinkHelper)m_aEventSinkHelpers[index];
                                // Delegate.Equals compares target and method. Only the first equal
                                // helper is removed, so a handler added twice needs two removals,
                                // and a handler that is not found leaves everything unchanged.
                                if (eventSinkHelper.m_OnGetContentStatusDelegate != null && eventSinkHelper.m_OnGetContentStatusDelegate.Equals(value))
                                {
                                    m_aEventSinkHelpers.RemoveAt(index);
                                    // The cookie stored at add time detaches just this helper from
                                    // the component.
                                    m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                    // If this is the last element in the array, release
                                    // the connection point, and set it to null.
                                    if (key <= 1)
                                    {
                                        // ReleaseComObject drops this wrapper's reference to the
                                        // connection point. Nulling both fields makes the next add
                                        // run Init again.
                                        Marshal.ReleaseComObject(m_ConnectionPoint);
                                        m_ConnectionPoint = null;
                                        m_aEventSinkHelpers = null;
                                    }
                                    break;
                                }
                                index++;
                                // The loop ends once every helper counted in key has been checked
                                // without a match.
                                if (index >= key)
                                    break;
                            }
                        }
                    }
                }
            }
        }

        // Adds the specified delegate to the event.
        public event _IHPContentFinderEvents_OnGetContentCompleteEventHandler OnGetContentComplete
        {
            add
            {
                lock (this)
                {
                    // The connection point is shared, so handlers on any of the four events keep
                    // it alive, not only handlers on this one.
                    if (m_ConnectionPoint == null)
                        Init();

                    _IHPContentFinderEvents_SinkHelper eventSinkHelper = new _IHPContentFinderEvents_SinkHelper();
                    int cookie = 0;

                    m_ConnectionPoint.Advise(eventSinkHelper, out cookie);

                    eventSinkHelper.m_dwCookie = cookie;
                    // Only the completion delegate is assigned, so removing a handler from this
                    // event matches only helpers added through this accessor.
                    eventSinkHelper.m_OnGetContentCompleteDelegate = value;

                    m_aEventSinkHelpers.Add(eventSinkHelper);
                }
            }

            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        // The same count-before-removal rule applies here: key 1 means this was
                        // the last helper across all events, not just this one.
                        int key = m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < key)
                        {
                            while (true)
                            {
                                _IHPContentFinderEvents_SinkHelper eventSinkHelper = (_IHPContentFinderEvents_SinkHelper)m_aEventSinkHelpers[index];
                                if (eventSinkHelper.m_OnGetContentCompleteDelegate != null && eventSinkHelper.m_OnGetContentCompleteDelegate.Equals(value))
                                {
                                    m_aEventSinkHelpers.RemoveAt(index);
                                    m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                    // If this is the last element in the array, release
                                    // the connection point, and set it to null.
                                    if (key <= 1)
                                    {
                                        Marshal.ReleaseComObject(m_ConnectionPoint);
                                        m_ConnectionPoint = null;
                                        m_aEventSinkHelpers = null;
                                    }
                                    break;
                                }
                                index++;
                                if (index >= key)
                                    break;
                            }
                        }
                    }
                }
            }
        }

        // Adds the specified delegate to the event.
        public event _IHPContentFinderEvents_OnIsCatalogAvailCompleteEventHandler OnIsCatalogAvailComplete
        {
            add
            {
                lock (this)
                {
                    if (m_ConnectionPoint == null)
                        Init();

                    _IHPContentFinderEvents_SinkHelper eventSinkHelper = new _IHPContentFinderEvents_SinkHelper();
                    int cookie = 0;

                    m_ConnectionPoint.Advise(eventSinkHelper, out cookie);

                    eventSinkHelper.m_dwCookie = cookie;
                    // Only the catalog-availability delegate is assigned on this helper.
                    eventSinkHelper.m_OnIsCatalogAvailCompleteDelegate = value;

                    m_aEventSinkHelpers.Add(eventSinkHelper);
                }
            }

            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        int key = m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < key)
                        {
                            while (true)
                            {
                                _IHPContentFinderEvents_SinkHelper eventSinkHelper = (_IHPContentFinderEvents_SinkHelper)m_aEventSinkHelpers[index];
                                // A helper added for another event has a different delegate field
                                // set, so it is never matched here even if it holds the same
                                // handler.
                                if (eventSinkHelper.m_OnIsCatalogAvailCompleteDelegate != null && eventSinkHelper.m_OnIsCatalogAvailCompleteDelegate.Equals(value))
                                {
                                    m_aEventSinkHelpers.RemoveAt(index);
                                    m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                    // If this is the last element in the array, release
                                    // the connection point, and set it to null.
                                    if (key <= 1)
                                    {
                                        Marshal.ReleaseComObject(m_ConnectionPoint);
                                        m_ConnectionPoint = null;
                                        m_aEventSinkHelpers = null;
                                    }
                                    break;
                                }
                                index++;
                                if (index >= key)
                                    break;
                            }
                        }
                    }
                }
            }
        }

        // Adds the specified delegate to the event.
        public event _IHPContentFinderEvents_OnGetContentErrorEventHandler OnGetContentError
        {
            add
            {
                lock (this)
                {
                    if (m_ConnectionPoint == null)
                        Init();

                    _IHPContentFinderEvents_SinkHelper eventSinkHelper = new _IHPContentFinderEvents_SinkHelper();
                    int cookie = 0;

                    m_ConnectionPoint.Advise(eventSinkHelper, out cookie);

                    eventSinkHelper.m_dwCookie = cookie;
                    // Only the error delegate is assigned on this helper.
                    eventSinkHelper.m_OnGetContentErrorDelegate = value;

                    m_aEventSinkHelpers.Add(eventSinkHelper);
                }
            }

            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        int key = m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < key)
                        {
                            while (true)
                            {
                                _IHPContentFinderEvents_SinkHelper eventSinkHelper = (_IHPContentFinderEvents_SinkHelper)m_aEventSinkHelpers[index];
                                // The same first-match rule applies: only one helper is removed
                                // per call.
                                if (eventSinkHelper.m_OnGetContentErrorDelegate != null && eventSinkHelper.m_OnGetContentErrorDelegate.Equals(value))
                                {
                                    m_aEventSinkHelpers.RemoveAt(index);
                                    m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                    // If this is the last element in the array, release
                                    // the connection point, and set it to null.
                                    if (key <= 1)
                                    {
                                        Marshal.ReleaseComObject(m_ConnectionPoint);
                                        m_ConnectionPoint = null;
                                        m_aEventSinkHelpers = null;
                                    }
                                    break;
                                }
                                index++;
                                if (index >= key)
                                    break;
                            }
                        }
                    }
                }
            }
        }

        #endregion
        #region Public EventProvider Extra Methods.

        /// <summary>
        /// The constructor only casts and stores the container. The cast throws
        /// InvalidCastException if the object is not an IConnectionPointContainer, and no COM call
        /// happens until the first handler is added.
        /// </summary>
        public _IHPContentFinderEvents_EventProvider(Object container)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        #endregion
    }
}
