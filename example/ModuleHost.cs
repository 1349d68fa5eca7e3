using System;
using Crestron.Logos.SplusObjects;
using DalvaRixSwitch;
using UserModule_DALVARIX;

namespace Example
{
    /// <summary>
    /// Does the SIMPL+ host's part for the DALVARIX module, as the processor does: creates it, sets
    /// its parameters, runs its start-up, and sets its inputs by join number. With an empty IP
    /// address the module takes its serial path, and TX and RX are joined to a switch stand-in in
    /// this process.
    /// </summary>
    public class ModuleHost
    {
        #region Joins

        public const uint TX = 0;
        public const uint RX = 0;
        public const uint IPADDRESS = 10;
        public const uint PORT = 11;
        public const uint MODEL_ID = 12;

        #endregion

        private MatrixSwitch _serialSwitch;

        public ModuleHost()
        {
            Module = new UserModuleClass_DALVARIX("DALVARIX", "1", CrestronStringEncoding.eEncodingASCII);
            Module.OutputChanged += OnOutputChanged;
        }

        public UserModuleClass_DALVARIX Module { get; private set; }

        public void Start(string ipAddress, string port, string model)
        {
            if (ipAddress.Length == 0)
                _serialSwitch = new MatrixSwitch(model);
            Module.LogosSplusInitialize();
            Module.SetParameter(IPADDRESS, ipAddress);
            Module.SetParameter(PORT, port);
            Module.SetParameter(MODEL_ID, model);
            Module.LogosSimplSharpInitialize();
            Module.FunctionMain(null);
        }

        /// <summary>
        /// "d J" pushes digital input J, "a J V" sets analog input J to V, "s J TEXT" sets serial
        /// input J. Returns null when done, else what was wrong.
        /// </summary>
        public string Command(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3);
            uint join;
            ushort value;
            if (words.Length < 2 || !uint.TryParse(words[1], out join))
                return "Usage: d J | a J V | s J TEXT";
            try
            {
                if (words[0] == "d" && words.Length == 2)
                {
                    Module.SetDigitalInput(join, true);
                    Module.SetDigitalInput(join, false);
                }
                else if (words[0] == "a" && words.Length == 3 && ushort.TryParse(words[2], out value))
                    Module.SetAnalogInput(join, value);
                else if (words[0] == "s" && words.Length == 3)
                    Module.SetSerialInput(join, words[2]);
                else
                    return "Usage: d J | a J V | s J TEXT";
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return "No such input join: " + line;
            }
            return null;
        }

        private void OnOutputChanged(string kind, uint join, string value)
        {
            if (null != _serialSwitch && kind == "serial" && join == TX)
            {
                string answer;
                lock (_serialSwitch)
                    answer = _serialSwitch.Receive(value);
                if (answer.Length > 0)
                    Module.SetSerialInput(RX, answer);
            }
        }
    }
}
