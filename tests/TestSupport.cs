using System;
using System.IO;
using System.Threading;
using Xunit;

// Several tests redirect Console.Out, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class TestSupport
    {
        private static StringWriter _captured;
        private static TextWriter _capturedSynchronized;

        public static string CaptureConsole(Action action)
        {
            TextWriter old = Console.Out;
            StringWriter writer = _captured = new StringWriter();
            Console.SetOut(writer);
            _capturedSynchronized = Console.Out;
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return CapturedText();
        }

        /// <summary>Whether what CaptureConsole has caught so far holds the text.</summary>
        public static bool CapturedContains(string text)
        {
            return CapturedText().Contains(text);
        }

        /// <summary>
        /// Console.SetOut wraps the writer in one that locks on itself for each write, so the text
        /// is read under that lock while other threads may still print.
        /// </summary>
        private static string CapturedText()
        {
            lock (_capturedSynchronized)
            {
                return _captured.ToString();
            }
        }

        /// <summary>Polls until the condition holds or the time is up; returns the condition.</summary>
        public static bool WaitUntil(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
