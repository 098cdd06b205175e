/*
 * Bridges managed event subscription to the control's COM connection point. On first use, each
 * add_ method finds the connection point, then creates a sink helper that holds only that handler,
 * advises it and keeps it in a list shared by all seven events. Each remove_ method finds the
 * first helper whose delegate of that kind equals the handler and unadvises it. If that helper was
 * the last one of any kind, it also releases the connection point, so the next add starts over
 * with Init. All add and remove calls lock on the provider instance and run one at a time.
 */
namespace MSWinsockLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Threading;

    internal sealed partial class DMSWinsockControlEvents_EventProvider : DMSWinsockControlEvents_Event, IDisposable
    {
        /// <summary>
        /// Set by the constructor and read only by Init to look up the connection point.
        /// </summary>
        private UCOMIConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One entry per advised handler, for every event type; null until the first add and again
        /// after the last remove.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means no sink is advised; each add_ method tests it to decide whether Init must
        /// run.
        /// </summary>
        private UCOMIConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Takes the interface ID from DMSWinsockControlEvents, asks the container for the matching
        /// connection point and starts an empty helper list. It is called only from add_ methods,
        /// under the lock, while the connection point is null: on the first subscription and again
        /// after the last handler is removed.
        /// </summary>
        private void Init()
        {
            Guid riid = typeof(DMSWinsockControlEvents).GUID;
            // A failing lookup throws here, and the exception leaves the calling add_ method
            // through its finally block with no helper recorded.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref riid, out this.m_ConnectionPoint);
            this.m_aEventSinkHelpers = new ArrayList();
        }

        public void add_SendComplete(DMSWinsockControlEvents_SendCompleteEventHandler h)
        {
            // Locks on this instance so that concurrent add and remove calls cannot interleave
            // their updates to the list and the connection point.
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                DMSWinsockControlEvents_SinkHelper helper = new DMSWinsockControlEvents_SinkHelper();
                // Advise runs before the delegate is set; an event arriving in between finds a
                // null field, and the helper ignores it. If Advise throws, the helper is never
                // added to the list.
                this.m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
                helper.m_SendCompleteDelegate = h;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void remove_SendComplete(DMSWinsockControlEvents_SendCompleteEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                // Count is read once before any removal, and is 0 while no helper list exists; it is
                // still a valid loop bound because the loop breaks right after its single RemoveAt.
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    DMSWinsockControlEvents_SinkHelper helper = (DMSWinsockControlEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    // Delegate equality compares target and method, so a new delegate wrapping the
                    // same method still matches. Only the first match is removed, so a handler
                    // added twice needs two removals; with no match nothing changes.
                    if ((helper.m_SendCompleteDelegate != null) && helper.m_SendCompleteDelegate.Equals(h))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        // count still holds the size before removal, so this tests whether helpers
                        // of any event type remain. Example: with one Close and one Connect
                        // handler, count is 2, so removing Close keeps the connection point;
                        // removing Connect next sees count 1 and tears it down.
                        if (count > 1)
                        {
                            break;
                        }
                        // Releasing the connection point and nulling both fields returns the
                        // provider to its starting state, so the next add_ call runs Init again.
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_SendComplete, but the handler goes into the helper's SendProgress
        /// field.
        /// </summary>
        public void add_SendProgress(DMSWinsockControlEvents_SendProgressEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                DMSWinsockControlEvents_SinkHelper helper = new DMSWinsockControlEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
                helper.m_SendProgressDelegate = h;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same matching and teardown as remove_SendComplete, but only the SendProgress field is
        /// compared, so helpers for other events never match.
        /// </summary>
        public void remove_SendProgress(DMSWinsockControlEvents_SendProgressEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    DMSWinsockControlEvents_SinkHelper helper = (DMSWinsockControlEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_SendProgressDelegate != null) && helper.m_SendProgressDelegate.Equals(h))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count > 1)
                        {
                            break;
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_SendComplete, but the handler goes into the helper's Close field.
        /// </summary>
        public void add_Close(DMSWinsockControlEvents_CloseEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                DMSWinsockControlEvents_SinkHelper helper = new DMSWinsockControlEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
                helper.m_CloseDelegate = h;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Matches on the Close field only; removing the last helper of any kind releases the
        /// connection point.
        /// </summary>
        public void remove_Close(DMSWinsockControlEvents_CloseEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    DMSWinsockControlEvents_SinkHelper helper = (DMSWinsockControlEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_CloseDelegate != null) && helper.m_CloseDelegate.Equals(h))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count > 1)
                        {
                            break;
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_SendComplete, but the handler goes into the helper's ConnectionRequest
        /// field.
        /// </summary>
        public void add_ConnectionRequest(DMSWinsockControlEvents_ConnectionRequestEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                DMSWinsockControlEvents_SinkHelper helper = new DMSWinsockControlEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
                helper.m_ConnectionRequestDelegate = h;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Matches on the ConnectionRequest field only, removing at most one helper per call.
        /// </summary>
        public void remove_ConnectionRequest(DMSWinsockControlEvents_ConnectionRequestEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    DMSWinsockControlEvents_SinkHelper helper = (DMSWinsockControlEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_ConnectionRequestDelegate != null) && helper.m_ConnectionRequestDelegate.Equals(h))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count > 1)
                        {
                            break;
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_SendComplete, but the handler goes into the helper's Connect field.
        /// </summary>
        public void add_Connect(DMSWinsockControlEvents_ConnectEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                DMSWinsockControlEvents_SinkHelper helper = new DMSWinsockControlEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
                helper.m_ConnectDelegate = h;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Matches on the Connect field only; a handler added twice needs two calls to remove it
        /// fully.
        /// </summary>
        public void remove_Connect(DMSWinsockControlEvents_ConnectEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    DMSWinsockControlEvents_SinkHelper helper = (DMSWinsockControlEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_ConnectDelegate != null) && helper.m_ConnectDelegate.Equals(h))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count > 1)
                        {
                            break;
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_SendComplete, but the handler goes into the helper's DataArrival
        /// field.
        /// </summary>
        public void add_DataArrival(DMSWinsockControlEvents_DataArrivalEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                DMSWinsockControlEvents_SinkHelper helper = new DMSWinsockControlEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
                helper.m_DataArrivalDelegate = h;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Matches on the DataArrival field only; with no match the list and connection point stay
        /// unchanged.
        /// </summary>
        public void remove_DataArrival(DMSWinsockControlEvents_DataArrivalEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    DMSWinsockControlEvents_SinkHelper helper = (DMSWinsockControlEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_DataArrivalDelegate != null) && helper.m_DataArrivalDelegate.Equals(h))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count > 1)
                        {
                            break;
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_SendComplete, but the handler goes into the helper's Error field.
        /// </summary>
        public void add_Error(DMSWinsockControlEvents_ErrorEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                DMSWinsockControlEvents_SinkHelper helper = new DMSWinsockControlEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
                helper.m_ErrorDelegate = h;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Matches on the Error field only, with the same last-helper teardown as the other remove_
        /// methods.
        /// </summary>
        public void remove_Error(DMSWinsockControlEvents_ErrorEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    DMSWinsockControlEvents_SinkHelper helper = (DMSWinsockControlEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_ErrorDelegate != null) && helper.m_ErrorDelegate.Equals(h))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count > 1)
                        {
                            break;
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Only stores the container, and throws here if the object lacks the container interface;
        /// the connection point is not looked up until the first handler is added.
        /// </summary>
        public DMSWinsockControlEvents_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = (UCOMIConnectionPointContainer) container;
        }

        public void Dispose()
        {
            // Calls Finalize directly, then tells the GC to skip finalization so it does not run a
            // second time.
            this.Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
