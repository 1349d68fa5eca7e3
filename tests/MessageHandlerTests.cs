/*
 * Drives MessageHandler through its queue rules. Only one message is in flight at a time and goes
 * out through MessageReadyEvent; MessageProcessed releases the next, and a queued message replaces
 * a queued one with the same tag. Timers resend a message that gets no answer and send a heartbeat
 * when nothing is queued. Each test records what the events deliver and compares it with the
 * expected order, and the timed tests poll with TestSupport.WaitUntil.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using J_MessageHandler;
using Xunit;

namespace Tests
{
    public class MessageHandlerTests
    {
        [Fact]
        public void OneMessageInFlightAndProcessedSendsTheNext()
        {
            MessageHandler handler = new MessageHandler();
            List<object> sent = new List<object>();
            handler.MessageReadyEvent += m => sent.Add(m.Message);

            handler.AddMessage(new MessageItem("first", "A"));
            handler.AddMessage(new MessageItem("second", "B"));
            // The second AddMessage only queues, as "first" is still waiting for MessageProcessed.
            Assert.Equal(new object[] { "first" }, sent);
            Assert.Equal("A", handler.GetCurrentTag());

            handler.MessageProcessed();
            Assert.Equal(new object[] { "first", "second" }, sent);
            Assert.Equal("B", handler.GetCurrentTag());
        }

        [Fact]
        public void QueuedMessageWithSameTagIsReplaced()
        {
            MessageHandler handler = new MessageHandler();
            List<object> sent = new List<object>();
            handler.MessageReadyEvent += m => sent.Add(m.Message);

            handler.AddMessage(new MessageItem("busy", "A"));
            handler.AddMessage(new MessageItem("older", "VOL"));
            handler.AddMessage(new MessageItem("newer", "VOL"));
            // The first MessageProcessed sends "newer", which took the place of "older"; the
            // second finds nothing left, so only two sends are seen.
            handler.MessageProcessed();
            handler.MessageProcessed();

            Assert.Equal(new object[] { "busy", "newer" }, sent);
        }

        [Fact]
        public void RemoveNextAndClearDropQueuedMessages()
        {
            MessageHandler handler = new MessageHandler();
            List<object> sent = new List<object>();
            handler.MessageReadyEvent += m => sent.Add(m.Message);

            // The head of the queue is the message in flight, so two removals drop it and "dropped".
            handler.AddMessage(new MessageItem("busy", "A"));
            handler.AddMessage(new MessageItem("dropped", "B"));
            handler.AddMessage(new MessageItem("kept", "C"));
            handler.AddMessage(new MessageItem("cleared", "D"));
            handler.RemoveNextMessage();
            handler.RemoveNextMessage();
            // After the two removals "kept" heads the queue and goes out here; ClearMessageList
            // then drops what remains, so the last MessageProcessed sends nothing.
            handler.MessageProcessed();
            handler.ClearMessageList();
            handler.MessageProcessed();

            Assert.Equal(new object[] { "busy", "kept" }, sent);
        }

        [Fact]
        public void WithoutSubscriberAddMessageLeavesItemQueued()
        {
            MessageHandler handler = new MessageHandler();
            handler.AddMessage(new MessageItem("waiting", "W"));
            // With no subscriber nothing goes out, so there is no current tag even though the item
            // stays queued.
            Assert.Null(handler.GetCurrentTag());
        }

        [Fact]
        public void UnansweredMessageTimesOutIsResentAndFourthFailureRaisesRetryMax()
        {
            MessageHandler handler = new MessageHandler();
            int sends = 0, timeouts = 0, retryMaxAtTimeout = 0;
            handler.MessageReadyEvent += m => Interlocked.Increment(ref sends);
            handler.MessageTimedOutEvent += m => Interlocked.Increment(ref timeouts);
            handler.messageRetryMaxEvent += () => { if (retryMaxAtTimeout == 0) retryMaxAtTimeout = timeouts; };

            // The third argument is a short timeout, so every retry runs well inside WaitUntil's
            // default five seconds.
            handler.AddMessage(new MessageItem("unanswered", "U", 30));

            // The subscriber records the timeout count only at the first retry-max event; the test
            // needs it to be the fourth timeout, with at least five sends seen by then.
            Assert.True(TestSupport.WaitUntil(() => retryMaxAtTimeout != 0 && sends >= 5));
            handler.MessageProcessed();
            Assert.Equal(4, retryMaxAtTimeout);
        }

        [Fact]
        public void IdleQueueSendsHeartbeatAndQueuedTrafficStopsIt()
        {
            MessageHandler handler = new MessageHandler();
            ConcurrentQueue<object> sent = new ConcurrentQueue<object>();
            int heartbeats = 0;
            handler.MessageReadyEvent += m => sent.Enqueue(m.Message);
            handler.MessageSendHeartbeatEvent += () => Interlocked.Increment(ref heartbeats);

            // With nothing queued, the heartbeat item itself goes out through MessageReadyEvent as
            // well as raising MessageSendHeartbeatEvent.
            handler.SetHeartbeat(new MessageItem("ping", "PING"), 30);
            Assert.True(TestSupport.WaitUntil(() => heartbeats == 1));
            Assert.Equal(new object[] { "ping" }, sent.ToArray());

            MessageHandler busy = new MessageHandler();
            int busyHeartbeats = 0;
            busy.MessageReadyEvent += m => { };
            busy.MessageSendHeartbeatEvent += () => Interlocked.Increment(ref busyHeartbeats);
            // A second handler gets traffic at once; "traffic" is never processed, so the queue
            // stays busy through the 500 ms sleep and no heartbeat may fire.
            busy.SetHeartbeat(new MessageItem("ping", "PING"), 250);
            busy.AddMessage(new MessageItem("traffic", "T"));
            Thread.Sleep(500);
            Assert.Equal(0, busyHeartbeats);
        }
    }
}
