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

        public static string CaptureConsole(Action action)
        {
            TextWriter old = Console.Out;
            StringWriter writer = _captured = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return writer.ToString();
        }

        /// <summary>Whether what CaptureConsole has caught so far holds the text.</summary>
        public static bool CapturedContains(string text)
        {
            return _captured.ToString().Contains(text);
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
