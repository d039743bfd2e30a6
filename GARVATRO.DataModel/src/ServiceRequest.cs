using System;
using System.Threading;

namespace GARVATRO.DataModel
{
    internal class ServiceRequest
    {
        public object client; // GARVATROServiceClient
        public string method; // method name to be invoked
        public object request; // request to be passed
        public object state; // any state you need to pass through the async system
    }

    internal class ServiceUserState: IDisposable
    {
        public ServiceUserState()
        {
            signal = new AutoResetEvent(false);
        }
        public void Dispose()
        {
            signal.Dispose();
        }
        /// <summary>
        /// Blocks until Set is called. A Set that comes before the wait is kept, so the result is
        /// not missed.
        /// </summary>
        public void WaitFor()
        {
            signal.WaitOne();
        }
        /// <summary>
        /// The event resets after one waiter is released, so each Set wakes at most one WaitFor.
        /// Assign Result or Error first.
        /// </summary>
        public void Set()
        {
            signal.Set();
        }

        private AutoResetEvent signal;

        public object Result { get; set; }
        public Exception Error { get; set; }
    }
}
