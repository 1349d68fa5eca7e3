/*
 * Manages named debug channels that print to the Crestron console. CreateSubSystem registers a
 * name in a shared static table, initially disabled, and returns a J_DebugSystem. That
 * J_DebugSystem prints only when both the global DebugEnabled switch and its own table entry are
 * on. EnableSystem and DisableSystem flip entries, and ConsoleCommand parses console arguments to
 * toggle every entry or one. Objects created with the same name share one on/off state through the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.SimplSharp;

namespace J_Debug
{
    public class J_Debugger
    {
        /// <summary>
        /// Maps each registered subsystem name to whether its output is enabled; entries are added
        /// only by CreateSubSystem and never removed.
        /// </summary>
        private static Dictionary<string, bool> _allSystems = new Dictionary<string, bool>();

        private static bool _debugEnabled = true;
        public static bool DebugEnabled
        {
            get { return _debugEnabled; }
            // Logs the change before storing it, so the message still appears when switching debug
            // off.
            set { MasterPrint("Setting All Debug to - " + value); _debugEnabled = value; }
        }

        private static void MasterPrint(string toPrint)
        {
            string stringToPrint = "J_Debugger: " + toPrint;

            CrestronConsole.PrintLine(stringToPrint);
        }

        public class J_DebugSystem
        {
            private string _systemName;
            public string SystemName { get { return _systemName; } }

            public J_DebugSystem(string systemName)
            {
                _systemName = systemName;
            }

            public void PrintLine(string toPrint)
            {
                // Example: name Audio at tick 1234 prints "Audio (1234): text", while Print omits
                // the tick count.
                string stringToPrint = _systemName + " (" + CrestronEnvironment.TickCount.ToString() + "): " + toPrint;

                // Indexing the table throws for a name that was never registered; instances
                // returned by CreateSubSystem always have an entry.
                if (J_Debugger.DebugEnabled && J_Debugger._allSystems[_systemName] == true)
                {
                    CrestronConsole.PrintLine(stringToPrint);
                }
            }

            public void Print(string toPrint)
            {
                string stringToPrint = _systemName + ": " + toPrint;

                if (J_Debugger.DebugEnabled && J_Debugger._allSystems[_systemName] == true)
                {
                    CrestronConsole.Print(stringToPrint);
                }
            }

        }

        public static J_DebugSystem CreateSubSystem(string systemName)
        {
            // A name like "Main Loop" splits into two parts and is rejected; only the space
            // character is checked, not tabs.
            if (systemName.Split(' ').Length != 1)
                throw new SubsystemNameException("The name: " + systemName + " is not valid as it contains space");
            
            
            MasterPrint("Creating Logger - " + systemName);
            J_DebugSystem toReturn = new J_DebugSystem(systemName);

            // Creating an existing name again keeps its current enabled state instead of resetting
            // it to false.
            if (!_allSystems.ContainsKey(systemName))
            {
                _allSystems.Add(systemName, false);
            }

            return toReturn;
        }

        public static void EnableSystem(string systemName)
        {
            if(_allSystems.ContainsKey(systemName))
            {
                MasterPrint("Enabling - " + systemName);
                _allSystems[systemName] = true;
            }
        }

        public static void DisableSystem(string systemName)
        {
            if(_allSystems.ContainsKey(systemName))
            {
                MasterPrint("Disabling - " + systemName);
                _allSystems[systemName] = false;
            }
        }

        /// <summary>
        /// Expects command[0] to be the command word itself, e.g. {x, -all, -on} enables every
        /// subsystem and {x, -subsystem, -off, Audio} disables Audio; other shapes are ignored.
        /// </summary>
        public static void ConsoleCommand(string[] command)
        {
            if (null == command) return;
            
            if (command.Length == 3)
            {
                if (command[1] == "-all")
                {
                    // Keys are copied to an array first because EnableSystem and DisableSystem
                    // write to the dictionary, which could invalidate a live key enumeration.
                    string[] names = _allSystems.Keys.ToArray();

                    if (command[2] == "-on")
                    {
                        foreach (string x in names)
                            EnableSystem(x);
                    }
                    else if (command[2] == "-off")
                    {
                        foreach (string x in names)
                            DisableSystem(x);
                    }
                }
            }

            else if (command.Length == 4)
            {
                if (command[1] == "-subsystem")
                {
                    if (command[2] == "-on")
                    {
                        // Already enabled subsystems are skipped, so no repeated Enabling message
                        // is printed.
                        if (_allSystems.ContainsKey(command[3]) && !_allSystems[command[3]])
                            EnableSystem(command[3]);
                    }

                    else if (command[2] == "-off")
                    {
                        DisableSystem(command[3]);
                    }
                }
            }
        }
        public class SubsystemNameException : Exception
        {
            public SubsystemNameException(string message) : base(message) { }
        }
    }
}
