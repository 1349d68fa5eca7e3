// Stand-in for the DalvaRix HDMI/HDBaseT matrix switch, a device: it keeps each output's state and
// answers the module's ASCII lines as the switch does. The TCP program and the example's serial
// path both use it.
using System;
using System.Collections.Generic;
using System.Text;

namespace DalvaRixSwitch
{
    public class MatrixSwitch
    {
        #region Members

        public const int PresetCount = 20;
        private readonly int _outputCount;
        // Each SET target's value per output; index 0 is unused, as output 0 means all of them.
        private readonly Dictionary<string, int[]> _state = new Dictionary<string, int[]>();
        private readonly int[][] _presetVideo = new int[PresetCount + 1][];
        private readonly int[][] _presetAudio = new int[PresetCount + 1][];
        private int _audioSwitchMode;
        private string _pending = "";

        #endregion

        /// <summary>The "H2X" has 16 outputs, every other model 4.</summary>
        public MatrixSwitch(string model)
        {
            _outputCount = model == "H2X" ? 16 : 4;
            foreach (string target in new[] { "VIDEO", "AUDIO", "VOLUME", "CEC_HDMI", "CEC_HDBT", "MUTE_SPDIF", "MUTE_AUDIO", "EQ" })
                _state[target] = new int[_outputCount + 1];
            for (int preset = 1; preset <= PresetCount; preset++)
            {
                _presetVideo[preset] = new int[_outputCount + 1];
                _presetAudio[preset] = new int[_outputCount + 1];
            }
        }

        /// <summary>
        /// Takes text as it arrives, in pieces or many lines at once, and returns the answers to
        /// each whole line ending CR LF.
        /// </summary>
        public string Receive(string text)
        {
            StringBuilder answers = new StringBuilder();
            _pending += text;
            int end;
            while ((end = _pending.IndexOf("\r\n", StringComparison.Ordinal)) >= 0)
            {
                string line = _pending.Substring(0, end);
                _pending = _pending.Substring(end + 2);
                Console.WriteLine("Switch RX: " + line);
                foreach (string answer in Answer(line))
                {
                    Console.WriteLine("Switch TX: " + answer);
                    answers.Append(answer).Append("\r\n");
                }
            }
            return answers.ToString();
        }

        private List<string> Answer(string line)
        {
            List<string> answers = new List<string>();
            string[] words = line.Split(' ');
            int output, value;
            int[] values;
            if (words.Length == 4 && words[0] == "SET" && _state.TryGetValue(words[1], out values)
                && int.TryParse(words[2], out output) && int.TryParse(words[3], out value) && output >= 0 && output <= _outputCount)
            {
                for (int each = 1; each <= _outputCount; each++)
                {
                    if (output == 0 || output == each)
                        values[each] = value;
                }
                answers.Add(words[1] + " " + output + " " + value);
            }
            else if (words.Length == 3 && words[0] == "SET" && words[1] == "AUDIOSW_MODE" && int.TryParse(words[2], out value))
            {
                _audioSwitchMode = value;
                answers.Add("AUDIOSW_MODE " + _audioSwitchMode);
            }
            else if (words.Length == 3 && words[1] == "PRESET" && int.TryParse(words[2], out value) && value >= 1 && value <= PresetCount)
            {
                if (words[0] == "SAVE")
                {
                    Array.Copy(_state["VIDEO"], _presetVideo[value], _outputCount + 1);
                    Array.Copy(_state["AUDIO"], _presetAudio[value], _outputCount + 1);
                    answers.Add(line);
                }
                else if (words[0] == "RECALL")
                {
                    Array.Copy(_presetVideo[value], _state["VIDEO"], _outputCount + 1);
                    Array.Copy(_presetAudio[value], _state["AUDIO"], _outputCount + 1);
                    for (int each = 1; each <= _outputCount; each++)
                    {
                        answers.Add("VIDEO " + each + " " + _state["VIDEO"][each]);
                        answers.Add("AUDIO " + each + " " + _state["AUDIO"][each]);
                    }
                    answers.Add(line);
                }
            }
            return answers;
        }
    }
}
