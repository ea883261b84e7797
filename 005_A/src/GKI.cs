using System;
using System.Collections.Specialized;
using System.Net.NetworkInformation;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using WMM;
using System.Linq;

namespace A
{
    /// <summary>
    /// Sends analytics hits over HTTP POST from a single background worker. Calls queue a payload
    /// and return without waiting for the upload.
    /// </summary>
    public class GKI
    {
        // Base URL for Google Analytics endpoint.
        const string baseUrl = "http://www.google-analytics.com/collect";

        Uri _endpointUrl;

        // TrackingCode/Web Property Id for the view/company/site/resource that the hit will be sent to.
        string _trackingId;

        bool _enabled = true;
        string _applicationId;
        string _userName;
        string _applicationVersion;
        string _clientId;
        private readonly object _lock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="GKI"/> class.
        /// </summary>
        public GKI ()
        {
            // set the application version to assembly version by default
            _applicationVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString(3);

            // Fallback client seed, kept only when no interface that is up reports a non-empty
            // physical address.
            string cid = MKI.I(22112);
            // Takes the first interface that is up and has a non-empty address. A blank address
            // leaves the loop running, so a later interface can still supply one.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.OperationalStatus == OperationalStatus.Up)
                {
                    string address = ni.GetPhysicalAddress().ToString();
                    if (address.Length > 0)
                    {
                        cid = address;
                        break;
                    }
                }
            }

            // The id is Base64 of the UTF-16 bytes of the seed. For example, a 12-character MAC
            // gives 24 bytes, which encode to 32 Base64 characters. The id stays the same across
            // runs on the same hardware.
            _clientId = Convert.ToBase64String (Encoding.Unicode.GetBytes (cid));
            // The address comes from the STANDIN_ANALYTICS_URL setting, a collector on this machine.
            _endpointUrl = new Uri (Environment.GetEnvironmentVariable ("STANDIN_ANALYTICS_URL") ?? "http://localhost:8125/collect");
        }

        /// <summary>
        /// Shared instance that both static initializers write into.
        /// </summary>
        public static readonly GKI ka = new GKI ();

        /// <summary>
        /// Registry for the report worker, which is added to it when it starts.
        /// </summary>
        static readonly VUK _workers = new VUK ();

        /// <summary>
        /// Initializes the tracker with the specified trackingId.
        /// </summary>
        /// <param name="trackingId">The tracking identifier.</param>
        public static void I(string I, string Z)
        {
            // Passes empty application id and user name. The event method skips empty values, so
            // those fields are left out of each hit.
            GKI.Z(I, string.Empty, string.Empty, Z);
        }

        /// <summary>
        /// Initializes the tracker with the specified trackingId, cookieDomain and user name.
        /// </summary>
        /// <param name="trackingId">The tracking identifier.</param>
        /// <param name="cookieDomain">The cookie domain.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="applicationVersion">The application version.</param>
        public static void Z(string I, string Z, string AB, string BB)
        {
            // Writes straight into the shared instance without taking the lock. A hit being built
            // at the same time may read a mix of old and new values.
            GKI ef = ka;
            ef._trackingId = I;
            ef._applicationId = Z;
            ef._userName = AB;
            // A null or empty version keeps the assembly version (major.minor.build) set in the
            // constructor.
            if (!string.IsNullOrEmpty(BB))
                ef._applicationVersion = BB;
        }

        /// <summary>
        /// Sends an GA Event.
        /// </summary>
        /// <param name="category">Represents the name you supply for the group of objects you want to tracked.</param>
        /// <param name="action">Represents the action by which you want to tracked the object.</param>
        /// <param name="optional_label">Represents the label associated with the event.</param>
        /// <param name="optional_value">Represents the numeric value associated with the event.</param>
        public void I(string I, string Z, string AB, int? BB = null)
        {
            // Null and empty strings are both rejected, and both throw ArgumentNullException.
            if (string.IsNullOrEmpty(I))
                throw new ArgumentNullException(MKI.I(22025));

            if (string.IsNullOrEmpty(Z))
                throw new ArgumentNullException(MKI.I(22042));

            // While tracking is turned off, the event is dropped.
            if (!_enabled)
                return;

            // Each read of Payload builds a new collection, so adding fields here never affects
            // other hits.
            NameValueCollection payload = Payload;
            payload.Add(MKI.I(22055), HitType.@event.ToString());
            payload.Add(MKI.I(22058), I);
            payload.Add(MKI.I(22063), Z);
            // An empty label is still sent. Only a null label is left out.
            if (AB != null)
                payload.Add(MKI.I(22068), AB);
            // The value is sent only when it is supplied.
            if (BB.HasValue)
                payload.Add(MKI.I(22073), BB.ToString());

            if (!string.IsNullOrEmpty(_applicationId))
                payload.Add(MKI.I(22078), _applicationId);

            if (!string.IsNullOrEmpty(_userName))
                payload.Add(MKI.I(22085), _userName);

            if (!string.IsNullOrEmpty(_applicationVersion))
                payload.Add(MKI.I(22090), _applicationVersion);

            Enqueue(payload);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="GKI"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled { set { _enabled = value; } }
        /// <summary>
        /// The GA TrackingID.
        /// </summary>
        public string TrackingId { get { return _trackingId; } set { _trackingId = value; } }

        /// <summary>
        /// Adding to the queue and checking for a worker happen under one lock. This matches the
        /// worker's exit step, so a hit cannot be queued just after the worker decides to stop and
        /// then be left unsent.
        /// </summary>
        void Enqueue (NameValueCollection data)
        {
            lock (_lock)
            {
                _queue.Enqueue (data);
 
                // At most one worker runs at a time. A new one starts only after the previous one
                // has cleared its reference.
                if (_reportWorker == null) {
                    ITK worker = ITK.VF(string.Empty,
                        new GUK(ReportLoop),
                        null,
                        NLI.I);
                    _workers.I(worker);
                    _reportWorker = worker;
                    worker.IB();
                }
                // Wakes a worker that is waiting, so the new hit does not sit out the full
                // 20-second pause.
                QueueEvent.Set ();
            }
        }

        /// <summary>
        /// Lazy creation with double-checked locking. The event starts out signaled.
        /// </summary>
        EventWaitHandle QueueEvent {
            get {
                if (_queueEvent == null) {
                    lock (_lock) {
                        if (_queueEvent == null) {
                            _queueEvent = new AutoResetEvent (false);
                            _queueEvent.Set ();
                        }
                    }
                }
                return _queueEvent;
            }
        }

        /// <summary>
        /// Loops until the queue is found empty, then exits. While the worker's AE flag is false,
        /// it skips the upload steps.
        /// </summary>
        bool ReportLoop (ITK worker)
        {
            using (WebClient webClient = new WebClient ()) {
                EventWaitHandle handle = QueueEvent;
                
                while (worker.AE) {
                    NameValueCollection[] data;
                    // Takes the whole queue in one step under the lock. Uploads happen outside the
                    // lock, so callers never wait on the network.
                    lock (_lock) {
                        data = _queue.ToArray ();
                        _queue.Clear ();
                        if (data.Length == 0) {
                            // The reference is cleared inside the same lock as the empty check, so
                            // the next Enqueue starts a new worker.
                            _reportWorker = MLI.I;
                            break;
                        }
                        // Clears any signal left over from hits that are in this batch, so the
                        // wait below pauses for real.
                        handle.Reset ();
                    }
                    if (worker.AE) {
                        foreach (NameValueCollection i in data) {
                            if (worker.AE) {
                                // Sends one hit per request. A hit that fails on the network is
                                // dropped, and the loop goes on with the rest.
                                try {
                                    webClient.UploadValues (_endpointUrl, "POST", i);
                                } catch (WebException) {
                                }
                            }
                        }
                        if (worker.AE)
                            handle.WaitOne (20000);
                    }
                }
            }
 
            return true;
        }

        /// <summary>
        /// The names are sent as text through ToString(), so renaming a member changes the value
        /// sent.
        /// </summary>
        private enum HitType
        {
            /// <summary>
            /// Reserved for internal use.
            /// </summary>
            @event = 0,  /// "event" is a keyword.

            /// <summary>
            /// Denotes interaction type hits.
            /// </summary>
            pageview = 1,

            /// <summary>
            /// Denotes an e-commerce interaction type.
            /// </summary>
            transaction = 2,

            /// <summary>
            /// Denotes hit details about a transaction with an item's information.
            /// It is linked to the parent transaction hit. An item hit
            /// can be sent even if the parent transaction hit is not sent.
            /// </summary>
            item = 3,

            /// <summary>
            /// Denotes behavior within social networks.
            /// </summary>
            social = 4,

            exception = 5,

            timing = 6,

            /// <summary>
            /// Denotes app screen or view.
            /// </summary>
            screenview = 7,
        }

        /// <summary>
        /// Base fields present in every hit: a constant, the tracking id and the client id. A
        /// tracking id that was never set is added as null.
        /// </summary>
        NameValueCollection Payload {
            get {
                NameValueCollection ret = new NameValueCollection();
                ret.Add(MKI.I(22095), MKI.I(6654));
                ret.Add(MKI.I(22098), _trackingId);
                ret.Add(MKI.I(22105), _clientId);
                return ret;
            }
        }

        readonly Queue<NameValueCollection> _queue = new Queue<NameValueCollection> ();
 
        AutoResetEvent _queueEvent;
 
        AGK _reportWorker;

    }
}
