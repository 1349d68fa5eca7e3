/*
 * Holds one outgoing payload, an optional tag, and an optional timeout. StartSending starts the
 * timeout timer, DoneSending stops it, and OnTimeout is called if the timer fires first.
 */
using J_Timers;


namespace J_MessageHandler
{
    public class MessageItem
    {
        #region Members
        public object Message { get; set; }
        public string Tag { get; set; }
        private J_Timer _TimeoutTimer = null;
        /// <summary>
        /// Stays at -1, with no timer created, unless a positive timeout is passed in; then
        /// StartSending and DoneSending do nothing.
        /// </summary>
        private int _Timeout = -1;
        public MessageTimedOutDelegate OnTimeout; //When the timeout occurs we will call out to this delegate
        #endregion

        public MessageItem()
        {

        }

        public MessageItem(object message) : this(message, null, -1) { }

        public MessageItem(object message, string tag) : this(message, tag, -1) { }

        public MessageItem(object message, string tag, int timeout)
        {
            Message = message;
            Tag = tag;
            if (timeout > 0)
            {
                _TimeoutTimer = new J_Timer();
                _Timeout = timeout;
            }
        }

        public void StartSending()
        {
            if (null != _TimeoutTimer)
            {
                // The callback is attached only when sending starts, so a timeout can only fire
                // after StartSending.
                _TimeoutTimer.Callback = TimeoutCallback;
                _TimeoutTimer.CreateTimer(_Timeout);
            }
        }

        public void DoneSending()
        {
            if (null != _TimeoutTimer)
                _TimeoutTimer.Stop();
        }

        private void TimeoutCallback(J_Timer caller)
        {
            if (null != OnTimeout)
                OnTimeout(this);

        }
    }
}
