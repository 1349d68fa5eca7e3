/*
 * Queues outgoing MessageItem objects and releases them to a subscriber one at a time, with an
 * optional periodic heartbeat. AddMessage puts an item in the queue and sends it if nothing is in
 * flight. MessageProcessed completes the current item and moves on to the next one. An item's own
 * timeout leads through MessageTimedOut into ReduceList, which counts the failure and re-sends.
 * When the queue runs empty a poll timer is restarted, and each tick offers the heartbeat item and
 * raises the heartbeat event. Most queue changes and every send happen while holding a lock on
 * _lstMessages.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using J_Debug;
using J_Timers;

namespace J_MessageHandler
{
    // Define a delegate type 
    public delegate void MessageReadyDelegate(MessageItem msgReady);
    public delegate void MessageTimedOutDelegate(MessageItem msg);
    public delegate void MessageRetryMaxDelegate();
    public delegate void MessageSendHeartbeatDelegate();


    public class MessageHandler
    {
        #region Debug

        public const string DebugSystem = "MessageHandler";
        J_Debugger.J_DebugSystem _debug = J_Debugger.CreateSubSystem(DebugSystem);

        #endregion

        #region Members

        private List<MessageItem> _lstMessages = new List<MessageItem>();
        /// <summary>
        /// The item handed to MessageReadyEvent and not yet answered; null means idle, and
        /// SendNextMessage only sends while it is null.
        /// </summary>
        private MessageItem _currentMessage;
        private J_Timer _PollingTimer = null;
        private int _PollTime;
        /// <summary>
        /// Counts consecutive failures; MessageProcessed and RemoveNextMessage reset it to zero.
        /// </summary>
        private int _retryCmd = 0;
        private MessageItem _heartbeatMessage = null; 
        #endregion

        #region Constructor
        public MessageHandler()
        {

        }

        #endregion

        public event MessageReadyDelegate MessageReadyEvent;

        public event MessageRetryMaxDelegate messageRetryMaxEvent;

        public event MessageTimedOutDelegate MessageTimedOutEvent;

        public event MessageSendHeartbeatDelegate MessageSendHeartbeatEvent;

        public void AddMessage(MessageItem msgItm)
        {

            //Make sure when we remove anything  the heartbeat has been removed.
            if (null != _PollingTimer)
            {
                // Discarding the timer means a later empty queue gets a fresh timer from
                // StartNewPollTimer.
                _PollingTimer.Stop();
                _PollingTimer = null;
            }
            lock (_lstMessages)
            {
                // Any queued item with the same non-null Tag is dropped, so the newest item per
                // tag replaces older ones.
                if (null != msgItm.Tag)
                    _lstMessages.RemoveAll(x => x.Tag == msgItm.Tag);

                _lstMessages.Add(msgItm);
                _debug.PrintLine("Message Added to queue: " + msgItm.Tag);
                // If the handler is idle, the new item is the one sent, even when older items are
                // still queued ahead of it.
                this.SendNextMessage(msgItm);
            }
        }



        public void SetHeartbeat(MessageItem msgItm, int milliseconds)
        {
            _PollTime = milliseconds;
            _heartbeatMessage = msgItm;

            if (null != _PollingTimer)
                _PollingTimer.Stop();

            StartNewPollTimer();
        }

        public void SetHeartbeat(int milliseconds)
        {
            _debug.PrintLine("SetHeartbeat: " + milliseconds);
            _PollTime = milliseconds;
            if (null != _PollingTimer)
                _PollingTimer.Stop();

            StartNewPollTimer();
        }

        /// <summary>
        /// Call this when the current item has been answered; if nothing is in flight it only
        /// resets the retry count.
        /// </summary>
        public void MessageProcessed()
        {
            _retryCmd = 0;
            lock (_lstMessages)
            {
                if (null != _currentMessage)
                {
                    // Stops the item's timeout timer so its late callback cannot start ReduceList
                    // for an item that has already been answered.
                    _currentMessage.DoneSending();
                    _lstMessages.Remove(_currentMessage);
                    _currentMessage = null;

                    if (_lstMessages.Count != 0)
                    {
                        SendNextMessage(_lstMessages.First());
                        if (null != _PollingTimer)
                        {
                            _PollingTimer.Stop();
                        }
                    }
                    else
                    {
                        _debug.PrintLine("No More Messages");
                        StartNewPollTimer();
                    }
                    _debug.PrintLine("Message processed");
                }
            }

        }

        public void ClearMessageList()
        {
            _lstMessages.Clear();
        }

        private void SendNextMessage(MessageItem msgItmToSend)
        {
            _debug.PrintLine("Number in QUEUE " + _lstMessages.Count);
            if ((_currentMessage == null) && (null != MessageReadyEvent))
            {
                _currentMessage = msgItmToSend;
                // Routes this item's timeout back into the handler, which leads on to ReduceList.
                _currentMessage.OnTimeout = MessageTimedOut;
                _currentMessage.StartSending();

                _debug.PrintLine("Message ready to send: " + _currentMessage.Tag);
                MessageReadyEvent(_currentMessage);
            }
            else
            {
                // This can also run when only the subscriber is missing, with _currentMessage
                // null, so the item just waits in the queue.
                if (null != _currentMessage)
                    _debug.PrintLine("SendNextMessage: " + _currentMessage.Message);
                _debug.PrintLine("Busy");
            }
        }

        private void MessageTimedOut(MessageItem msg)
        {
            _debug.PrintLine("TimedOut");
            if (null != MessageTimedOutEvent)
                MessageTimedOutEvent(msg);

            ReduceList();

        }

        private void StartNewPollTimer()
        {
            _debug.PrintLine("StartNewPollTimer");
            _PollingTimer = new J_Timer();
            _PollingTimer.Callback = TimerCalledBack;
            _PollingTimer.CreateTimer(_PollTime);
        }

        /// <summary>
        /// The heartbeat is sent without being added to _lstMessages, and only if nothing else is
        /// in flight.
        /// </summary>
        private void TimerCalledBack(J_Timer from)
        {
            _debug.PrintLine("Aready to Send Heartbeat");
            if (null != _heartbeatMessage)
            {
                lock (_lstMessages)
                {
                    SendNextMessage(_heartbeatMessage);
                }
            }

            if (null != MessageSendHeartbeatEvent)
                MessageSendHeartbeatEvent();

        }

        /// <summary>
        /// Runs after a timeout: the in-flight item is forgotten but left in the queue, so it can
        /// be sent again. The item's own timeout timer is not stopped here.
        /// </summary>
        public void ReduceList()
        {
            lock (_lstMessages)
            {
                _retryCmd++;
                _currentMessage = null;
                // With four timeouts and no MessageProcessed in between, _retryCmd goes 1, 2, 3,
                // 4, and the event fires on the fourth. It fires again on each timeout after that
                // until the count is reset.
                if (_retryCmd > 3)
                {
                    if (null != messageRetryMaxEvent)
                        messageRetryMaxEvent();
                }
                //The first command did not come back, but we have a heartbeat to work with.
                //Placing the heartbeat on top of the pile
                if (null != _heartbeatMessage)
                {
                    // Each call inserts another reference to the heartbeat. MessageProcessed
                    // removes the first occurrence, so the item that timed out comes back to the
                    // head of the queue afterward.
                    _lstMessages.Insert(0, _heartbeatMessage);
                    this.SendNextMessage(_heartbeatMessage);

                }
                //We have messages to work with
                else if (_lstMessages.Count > 0)
                {
                    SendNextMessage(_lstMessages.First());
                    if (null != _PollingTimer)
                        _PollingTimer.Stop();
                }
                else //No more messages. Set the heartbeat back.
                {
                    StartNewPollTimer();
                }

            } //end lock
        }

        public string GetCurrentTag()
        {
            if (_currentMessage != null)
                return _currentMessage.Tag;

            return null;
        }

        public void RemoveNextMessage()
        {
            if (null != _heartbeatMessage)
            {
                // Removes the first item whose tag differs from the heartbeat's tag. First()
                // throws InvalidOperationException if no such item exists. This method takes no
                // lock.
                _lstMessages.Remove(_lstMessages.Where(x => x.Tag != _heartbeatMessage.Tag).First());
            }
            else
            {
                // Throws InvalidOperationException when the queue is empty.
                _lstMessages.Remove(_lstMessages.First());
            }
            _retryCmd = 0;
        }



    }//End MessageHandler
}//End namespace
