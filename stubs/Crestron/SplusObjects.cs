// Stand-in for the SIMPL+ runtime (Crestron.Logos.SplusObjects), the host program that runs SIMPL+
// modules on a Crestron processor and that no registry serves. It lets a module made by the SIMPL+
// compiler run here: the host sets parameters and inputs by join number, each input event runs its
// handlers on a thread of its own, and output joins tell the host when they change.
using System;
using System.Collections.Generic;
using System.Threading;
using Crestron.SimplSharp;

namespace Crestron.Logos.SplusObjects
{
    public enum CrestronStringEncoding
    {
        eEncodingASCII
    }

    public delegate void OutputChangeHandler(string kind, uint join, string value);

    public class SplusExecutionContext
    {
        public int SourceCodeLine { get; set; }
    }

    public class SignalEventArgs : EventArgs
    {
        internal SignalEventArgs(int arrayIndex)
        {
            ArrayIndex = arrayIndex;
        }

        /// <summary>The changed element's 1-based index in its array, 0 for a lone input.</summary>
        internal int ArrayIndex { get; private set; }
    }

    public class InputChangeHandlerWrapper
    {
        /// <summary>The module passes false as the second argument for every handler.</summary>
        public InputChangeHandlerWrapper(Func<object, object> handler, bool option)
        {
            Handler = handler;
        }

        internal Func<object, object> Handler { get; private set; }
    }

    #region Inputs

    public abstract class SplusInput
    {
        private readonly int _arrayIndex;

        protected SplusInput(uint join, uint arrayBase, bool inArray)
        {
            _arrayIndex = inArray ? (int)(join - arrayBase) + 1 : 0;
        }

        /// <summary>Runs each handler on a thread of its own.</summary>
        protected void Raise(List<InputChangeHandlerWrapper> handlers)
        {
            foreach (InputChangeHandlerWrapper wrapper in handlers.ToArray())
            {
                SignalEventArgs args = new SignalEventArgs(_arrayIndex);
                new Thread(() => wrapper.Handler(args)) { IsBackground = true }.Start();
            }
        }
    }

    public class DigitalInput : SplusInput
    {
        public DigitalInput(uint join, SplusObject owner) : base(join, 0, false) { }

        public DigitalInput(uint join, uint arrayBase, SplusObject owner) : base(join, arrayBase, true) { }

        public List<InputChangeHandlerWrapper> OnDigitalPush { get; } = new List<InputChangeHandlerWrapper>();

        public ushort Value { get; private set; }

        /// <summary>A rising edge is a push.</summary>
        internal void Set(bool high)
        {
            bool pushed = high && Value == 0;
            Value = (ushort)(high ? 1 : 0);
            if (pushed)
                Raise(OnDigitalPush);
        }
    }

    public class AnalogInput : SplusInput
    {
        public AnalogInput(uint join, SplusObject owner) : base(join, 0, false) { }

        public AnalogInput(uint join, uint arrayBase, SplusObject owner) : base(join, arrayBase, true) { }

        public List<InputChangeHandlerWrapper> OnAnalogChange { get; } = new List<InputChangeHandlerWrapper>();

        public ushort UshortValue { get; private set; }

        internal void Set(ushort value)
        {
            UshortValue = value;
            Raise(OnAnalogChange);
        }
    }

    /// <summary>A serial input join: a StringInput holds the last text, a BufferInput gathers it.</summary>
    public abstract class SerialInput : SplusInput
    {
        protected readonly int MaxLength;
        protected string Text = "";
        protected readonly object TextLock = new object();

        protected SerialInput(uint join, int maxLength) : base(join, 0, false)
        {
            MaxLength = maxLength;
        }

        public List<InputChangeHandlerWrapper> OnSerialChange { get; } = new List<InputChangeHandlerWrapper>();

        internal abstract void Set(string text);

        public override string ToString()
        {
            lock (TextLock)
                return Text;
        }
    }

    public class StringInput : SerialInput
    {
        public StringInput(uint join, int maxLength, SplusObject owner) : base(join, maxLength) { }

        internal override void Set(string text)
        {
            lock (TextLock)
                Text = text.Length > MaxLength ? text.Substring(0, MaxLength) : text;
            Raise(OnSerialChange);
        }
    }

    public class BufferInput : SerialInput
    {
        public BufferInput(uint join, int maxLength, SplusObject owner) : base(join, maxLength) { }

        /// <summary>Appends what arrives; what would overflow the buffer is dropped.</summary>
        internal override void Set(string text)
        {
            lock (TextLock)
            {
                Text += text;
                if (Text.Length > MaxLength)
                    Text = Text.Substring(0, MaxLength);
            }
            Raise(OnSerialChange);
        }

        internal string Remove(int count)
        {
            lock (TextLock)
            {
                count = Math.Min(count, Text.Length);
                string removed = Text.Substring(0, count);
                Text = Text.Substring(count);
                return removed;
            }
        }
    }

    #endregion

    #region Outputs

    public abstract class SplusOutput
    {
        private readonly uint _join;
        private readonly SplusObject _owner;

        protected SplusOutput(uint join, SplusObject owner)
        {
            _join = join;
            _owner = owner;
        }

        protected void Changed(string kind, string value)
        {
            _owner.RaiseOutputChange(kind, _join, value);
        }
    }

    /// <summary>A digital or analog output join; it tells the host only of a change.</summary>
    public abstract class UShortOutput : SplusOutput
    {
        private readonly string _kind;
        private ushort _value;
        private readonly object _valueLock = new object();

        protected UShortOutput(string kind, uint join, SplusObject owner) : base(join, owner)
        {
            _kind = kind;
        }

        public ushort Value
        {
            get { return _value; }
            set
            {
                // The host's pushes and the C# half's delegates run on different threads; the lock
                // keeps the value held and the last change told to the host the same.
                lock (_valueLock)
                {
                    if (_value == value)
                        return;
                    _value = value;
                    Changed(_kind, value.ToString());
                }
            }
        }
    }

    public class DigitalOutput : UShortOutput
    {
        public DigitalOutput(uint join, SplusObject owner) : base("digital", join, owner) { }
    }

    public class AnalogOutput : UShortOutput
    {
        public AnalogOutput(uint join, SplusObject owner) : base("analog", join, owner) { }
    }

    /// <summary>Every update goes out, as each is a message of its own.</summary>
    public class StringOutput : SplusOutput
    {
        public StringOutput(uint join, SplusObject owner) : base(join, owner) { }

        public void UpdateValue(string value)
        {
            Changed("serial", value);
        }
    }

    #endregion

    #region Parameters

    public abstract class SplusParameter
    {
        internal abstract void Set(string value);
    }

    public class UShortParameter : SplusParameter
    {
        public UShortParameter(uint join, SplusObject owner) { }

        public ushort Value { get; private set; }

        internal override void Set(string value)
        {
            Value = ushort.Parse(value);
        }
    }

    public class StringParameter : SplusParameter
    {
        private string _value = "";

        public StringParameter(uint join, SplusObject owner) { }

        internal override void Set(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value;
        }

        public static bool operator ==(StringParameter parameter, string text)
        {
            return parameter._value == text;
        }

        public static bool operator !=(StringParameter parameter, string text)
        {
            return parameter._value != text;
        }

        public override bool Equals(object obj)
        {
            return obj is StringParameter other && other._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }
    }

    #endregion

    /// <summary>Elements are numbered from 1, as in SIMPL+.</summary>
    public class InOutArray<T>
    {
        private readonly T[] _items;

        public InOutArray(int size, SplusObject owner)
        {
            _items = new T[size + 1];
        }

        public T this[uint index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }
    }

    public class CrestronString
    {
        private readonly int _maxLength;
        private string _value = "";

        public CrestronString(CrestronStringEncoding encoding, int maxLength, SplusObject owner)
        {
            _maxLength = maxLength;
        }

        public void UpdateValue(string value)
        {
            _value = value.Length > _maxLength ? value.Substring(0, _maxLength) : value;
        }

        public override string ToString()
        {
            return _value;
        }
    }

    public static class Functions
    {
        public static bool TestForTrue(int value)
        {
            return value != 0;
        }

        public static int BoolToInt(bool value)
        {
            return value ? 1 : 0;
        }

        public static int Length(BufferInput buffer)
        {
            return buffer.ToString().Length;
        }

        public static int Length(CrestronString text)
        {
            return text.ToString().Length;
        }

        /// <summary>Takes the first count characters out of the buffer.</summary>
        public static string Remove(int count, BufferInput buffer)
        {
            return buffer.Remove(count);
        }

        /// <summary>Waits hundredths of a second.</summary>
        public static void Delay(int hundredths)
        {
            Thread.Sleep(hundredths * 10);
        }

        public static int GetLastModifiedArrayIndex(SignalEventArgs args)
        {
            return args.ArrayIndex;
        }
    }

    public class SocketInfo
    {
        public SocketInfo(int count, SplusObject owner)
        {
            ResolveHostName = true;
        }

        public bool ResolveHostName { get; private set; }
    }

    public static class InitialParametersClass
    {
        public static bool ResolveHostName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SplusStructAttribute : Attribute
    {
        public SplusStructAttribute(int id, bool first, bool second) { }
    }

    public class SplusStructureBase
    {
        public SplusStructureBase(SplusObject caller) { }

        public void PopulateCustomAttributeList(bool populate) { }
    }

    /// <summary>
    /// The base of a compiled module. The host runs LogosSplusInitialize, sets the parameters,
    /// runs LogosSimplSharpInitialize and FunctionMain, then sets inputs by join number and hears
    /// of output changes through OutputChanged.
    /// </summary>
    public abstract class SplusObject
    {
        protected Dictionary<uint, DigitalInput> m_DigitalInputList = new Dictionary<uint, DigitalInput>();
        protected Dictionary<uint, AnalogInput> m_AnalogInputList = new Dictionary<uint, AnalogInput>();
        protected Dictionary<uint, SerialInput> m_StringInputList = new Dictionary<uint, SerialInput>();
        protected Dictionary<uint, DigitalOutput> m_DigitalOutputList = new Dictionary<uint, DigitalOutput>();
        protected Dictionary<uint, AnalogOutput> m_AnalogOutputList = new Dictionary<uint, AnalogOutput>();
        protected Dictionary<uint, StringOutput> m_StringOutputList = new Dictionary<uint, StringOutput>();
        protected Dictionary<uint, SplusParameter> m_ParameterList = new Dictionary<uint, SplusParameter>();
        protected SplusStructureBase NVRAM;
        private readonly string _instanceName;

        protected SplusObject(string instanceName, string referenceId, CrestronStringEncoding encoding)
        {
            _instanceName = instanceName;
        }

        public event OutputChangeHandler OutputChanged;

        public abstract void LogosSplusInitialize();

        public abstract void LogosSimplSharpInitialize();

        public abstract object FunctionMain(object obj);

        #region Host

        public void SetParameter(uint join, string value)
        {
            m_ParameterList[join].Set(value);
        }

        public void SetDigitalInput(uint join, bool value)
        {
            m_DigitalInputList[join].Set(value);
        }

        public void SetAnalogInput(uint join, ushort value)
        {
            m_AnalogInputList[join].Set(value);
        }

        public void SetSerialInput(uint join, string value)
        {
            m_StringInputList[join].Set(value);
        }

        internal void RaiseOutputChange(string kind, uint join, string value)
        {
            OutputChangeHandler handler = OutputChanged;
            if (null != handler)
                handler(kind, join, value);
        }

        #endregion

        #region Runtime calls of the compiled code

        protected SplusExecutionContext SplusThreadStartCode(SignalEventArgs args)
        {
            return new SplusExecutionContext();
        }

        protected SplusExecutionContext SplusSimplSharpDelegateThreadStartCode()
        {
            return new SplusExecutionContext();
        }

        protected SplusExecutionContext SplusFunctionMainStartCode()
        {
            return new SplusExecutionContext();
        }

        /// <summary>The host sets the parameters before FunctionMain runs, so there is nothing to wait for.</summary>
        protected void WaitForInitializationComplete() { }

        protected void ObjectCatchHandler(Exception e)
        {
            CrestronConsole.PrintLine(_instanceName + ": " + e);
        }

        protected void ObjectFinallyHandler() { }

        protected void ObjectFinallyHandler(SignalEventArgs args) { }

        #endregion
    }
}
