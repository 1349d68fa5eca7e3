using System.Threading;

namespace J_Timers
{
    /// <summary>
    /// A one-shot timer: CreateTimer arms (or re-arms) it, Stop cancels it, and Callback gets the
    /// J_Timer that fired.
    /// </summary>
    public class J_Timer
    {
        public delegate void J_TimerCallback(J_Timer from);

        #region Members

        public J_TimerCallback Callback;
        private Timer _timer;
        private readonly object _lock = new object();

        #endregion

        public void CreateTimer(int milliseconds)
        {
            lock (_lock)
            {
                Stop();
                Timer armed = null;
                armed = new Timer(state => Fire(armed), null, Timeout.Infinite, Timeout.Infinite);
                _timer = armed;
                armed.Change(milliseconds, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (null != _timer)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        private void Fire(Timer fired)
        {
            lock (_lock)
            {
                // A timer stopped or re-armed after it began to fire must not call back.
                if (fired != _timer)
                    return;
                _timer.Dispose();
                _timer = null;
            }
            if (null != Callback)
                Callback(this);
        }
    }
}
