// Stand-in for the parts of Crestron's SIMPL# SDK (Crestron.SimplSharp) that SIMPL+ modules use for
// locking and strings, which no registry serves, on .NET's own threading.
using System.Threading;

namespace Crestron.SimplSharp
{
    /// <summary>A mutex that any thread may release, as SIMPL+ code expects.</summary>
    public class CMutex
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public bool WaitForMutex()
        {
            _semaphore.Wait();
            return true;
        }

        public void ReleaseMutex()
        {
            _semaphore.Release();
        }

        public void Close()
        {
            _semaphore.Dispose();
        }
    }

    public class CEvent
    {
        private readonly AutoResetEvent _event = new AutoResetEvent(false);

        public bool Set()
        {
            return _event.Set();
        }

        public bool Reset()
        {
            return _event.Reset();
        }

        public bool Wait(int timeOutInMs)
        {
            return _event.WaitOne(timeOutInMs);
        }

        public void Close()
        {
            _event.Dispose();
        }
    }

    /// <summary>Only constructed by the module; nothing enters it.</summary>
    public class CCriticalSection
    {
    }

    public class SimplSharpString
    {
        private readonly string _value;

        public SimplSharpString(string value)
        {
            _value = value ?? "";
        }

        public static implicit operator SimplSharpString(string value)
        {
            return new SimplSharpString(value);
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
