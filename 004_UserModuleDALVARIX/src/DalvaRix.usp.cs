/*
 * Connects a control program's signals to a Rebrand_CS.AVSwitchCS instance that owns the device
 * connection, in both directions. Each input event (routing, volume, CEC power, mute, EQ, presets,
 * audio switch mode, console text, received serial data) is handled by an event method that
 * forwards the request to the instance. The whole-unit handlers also set the matching per-output
 * feedback at once. In the other direction, FunctionMain gives the instance a set of public
 * callback methods that write its reports to TX, the connection outputs and the feedback arrays.
 * LogosSplusInitialize builds and registers every signal and handler, and
 * LogosSimplSharpInitialize creates the instance and two mutexes. FunctionMain waits for
 * initialization, wires the callbacks, picks the channel count from MODEL_ID and opens either a
 * TCP or a serial connection.
 */
using System;
using System.Collections.Generic;
using Crestron.Logos.SplusObjects;
using Crestron.Logos.SplusLibrary;
using System.Collections.Concurrent;
using Crestron.SimplSharpPro;
using Crestron.SimplSharpPro.CrestronThread;
using Crestron.SimplSharp;
using Amib.Threading;
using Crestron.SimplSharpPro.UI;
using Crestron.SimplSharpPro.DeviceSupport;
using Crestron.SimplSharpPro.Diagnostics;
using Crestron.SimplSharp.Reflection;
using System.Linq.Expressions;
using Crestron.SimplSharp.Net.Http;
using Crestron.SimplSharp.Net;
using System.Security.Cryptography;
using Crestron.SimplSharpPro.Keypads;
using Crestron.SimplSharpProInternal;
using Crestron.SimplSharpPro.GeneralIO;

namespace UserModule_DALVARIX
{
    /// <summary>
    /// One object per module instance. The signal objects, device instance, mutexes and
    /// TOTALCHANNELS belong to that instance. g_criticalSection is the only static field.
    /// </summary>
    public class UserModuleClass_DALVARIX : SplusObject
    {

        /// <summary>
        /// Static, so this one lock object is shared by every instance of the class in the program
        /// rather than created per module.
        /// </summary>
        private static CCriticalSection g_criticalSection = new CCriticalSection();
        
        
        /// <summary>
        /// Upper bound for the whole-unit feedback loops, which visit outputs 1 through this value.
        /// It stays 0 until FunctionMain sets 16 for MODEL_ID "H2X" or 4 for any other value. While
        /// it is 0 those loops make no pass, so an all-outputs event still reaches the instance but
        /// changes no feedback.
        /// </summary>
        ushort TOTALCHANNELS = 0;
        
        
        
        
        /// <summary>
        /// Each constant is the join number the signal object below is created and registered with
        /// in LogosSplusInitialize. Digital, analog/serial and parameter joins are numbered
        /// separately, so the same number can appear in different kinds: RX and TX both use 0.
        /// </summary>
        const uint RX__AnalogSerialInput__ = 0;
        /// <summary>
        /// Collects incoming text up to 60000 characters until RX_OnChange_0 drains it and passes
        /// the drained text to the instance.
        /// </summary>
        Crestron.Logos.SplusObjects.BufferInput RX;
        const uint CONSOLE_COMMAND__AnalogSerialInput__ = 1;
        /// <summary>
        /// Holds up to 256 characters. CONSOLE_COMMAND_OnChange_27 passes its full text to the
        /// instance on every change.
        /// </summary>
        Crestron.Logos.SplusObjects.StringInput CONSOLE_COMMAND;
        const uint SET_VIDEO_ALL_INPUT__AnalogSerialInput__ = 2;
        Crestron.Logos.SplusObjects.AnalogInput SET_VIDEO_ALL_INPUT;
        const uint SET_AUDIO_ALL_INPUT__AnalogSerialInput__ = 3;
        Crestron.Logos.SplusObjects.AnalogInput SET_AUDIO_ALL_INPUT;
        const uint SET_CEC_PWR_ALL_ON__DigitalInput__ = 0;
        Crestron.Logos.SplusObjects.DigitalInput SET_CEC_PWR_ALL_ON;
        const uint SET_CEC_PWR_ALL_OFF__DigitalInput__ = 1;
        Crestron.Logos.SplusObjects.DigitalInput SET_CEC_PWR_ALL_OFF;
        const uint SET_VOLUME_ALL__AnalogSerialInput__ = 4;
        Crestron.Logos.SplusObjects.AnalogInput SET_VOLUME_ALL;
        const uint SET_MUTE_AUDIO_ALL_ON__DigitalInput__ = 2;
        Crestron.Logos.SplusObjects.DigitalInput SET_MUTE_AUDIO_ALL_ON;
        const uint SET_MUTE_AUDIO_ALL_OFF__DigitalInput__ = 3;
        Crestron.Logos.SplusObjects.DigitalInput SET_MUTE_AUDIO_ALL_OFF;
        const uint SET_EQ_ALL_ON__DigitalInput__ = 4;
        Crestron.Logos.SplusObjects.DigitalInput SET_EQ_ALL_ON;
        const uint SET_EQ_ALL_OFF__DigitalInput__ = 5;
        Crestron.Logos.SplusObjects.DigitalInput SET_EQ_ALL_OFF;
        const uint SET_AUDIOSW_MODE_ON__DigitalInput__ = 6;
        Crestron.Logos.SplusObjects.DigitalInput SET_AUDIOSW_MODE_ON;
        const uint SET_AUDIOSW_MODE_OFF__DigitalInput__ = 7;
        Crestron.Logos.SplusObjects.DigitalInput SET_AUDIOSW_MODE_OFF;
        /// <summary>
        /// The 16 elements of this array take analog input joins 5 to 20, so SET_AUDIO_INPUT starts
        /// at 21 and SET_VOLUME at 37 (37 to 52). Changing an array length means moving every later
        /// base number.
        /// </summary>
        const uint SET_VIDEO_INPUT__AnalogSerialInput__ = 5;
        InOutArray<AnalogInput> SET_VIDEO_INPUT;
        const uint SET_AUDIO_INPUT__AnalogSerialInput__ = 21;
        InOutArray<AnalogInput> SET_AUDIO_INPUT;
        /// <summary>
        /// Each 16-wide digital array follows the one before: HDMI on 8 to 23, HDBT on 24 to 39,
        /// HDMI off 40 to 55, and so on up to SET_EQ_OFF at 152 to 167.
        /// </summary>
        const uint SET_CEC_PWR_HDMI_ON__DigitalInput__ = 8;
        InOutArray<DigitalInput> SET_CEC_PWR_HDMI_ON;
        const uint SET_CEC_PWR_HDBT_ON__DigitalInput__ = 24;
        InOutArray<DigitalInput> SET_CEC_PWR_HDBT_ON;
        const uint SET_CEC_PWR_HDMI_OFF__DigitalInput__ = 40;
        InOutArray<DigitalInput> SET_CEC_PWR_HDMI_OFF;
        const uint SET_CEC_PWR_HDBT_OFF__DigitalInput__ = 56;
        InOutArray<DigitalInput> SET_CEC_PWR_HDBT_OFF;
        const uint SET_VOLUME__AnalogSerialInput__ = 37;
        InOutArray<AnalogInput> SET_VOLUME;
        const uint SET_MUTE_SPDIF_ON__DigitalInput__ = 72;
        InOutArray<DigitalInput> SET_MUTE_SPDIF_ON;
        const uint SET_MUTE_AUDIO_ON__DigitalInput__ = 88;
        InOutArray<DigitalInput> SET_MUTE_AUDIO_ON;
        const uint SET_MUTE_SPDIF_OFF__DigitalInput__ = 104;
        InOutArray<DigitalInput> SET_MUTE_SPDIF_OFF;
        const uint SET_MUTE_AUDIO_OFF__DigitalInput__ = 120;
        InOutArray<DigitalInput> SET_MUTE_AUDIO_OFF;
        const uint SET_EQ_ON__DigitalInput__ = 136;
        InOutArray<DigitalInput> SET_EQ_ON;
        const uint SET_EQ_OFF__DigitalInput__ = 152;
        InOutArray<DigitalInput> SET_EQ_OFF;
        /// <summary>
        /// The preset arrays are 20 wide, so save uses digital joins 168 to 187 and recall uses 188
        /// to 207. The element position (1 to 20) is what reaches the instance as the preset
        /// number.
        /// </summary>
        const uint SAVE_PRESET__DigitalInput__ = 168;
        InOutArray<DigitalInput> SAVE_PRESET;
        const uint RECALL_PRESET__DigitalInput__ = 188;
        InOutArray<DigitalInput> RECALL_PRESET;
        /// <summary>
        /// Receives whatever text the instance hands to TheSerialTXDelegate, through SERIALTXSIMPL.
        /// </summary>
        const uint TX__AnalogSerialOutput__ = 0;
        Crestron.Logos.SplusObjects.StringOutput TX;
        const uint CONNECTION_STATUS__AnalogSerialOutput__ = 1;
        Crestron.Logos.SplusObjects.StringOutput CONNECTION_STATUS;
        /// <summary>
        /// Digital output joins start at 0 here and the feedback arrays start at 2, just after the
        /// two single outputs.
        /// </summary>
        const uint CONNECTION_STATE__DigitalOutput__ = 0;
        Crestron.Logos.SplusObjects.DigitalOutput CONNECTION_STATE;
        const uint SET_AUDIOSW_MODE_FB__DigitalOutput__ = 1;
        Crestron.Logos.SplusObjects.DigitalOutput SET_AUDIOSW_MODE_FB;
        /// <summary>
        /// Analog feedback arrays are 16 wide: video routing 2 to 17, audio routing 18 to 33,
        /// volume 34 to 49. Position n in each array is output n as the instance and the
        /// all-outputs loops number it.
        /// </summary>
        const uint VIDEO_INPUT_FB__AnalogSerialOutput__ = 2;
        InOutArray<AnalogOutput> VIDEO_INPUT_FB;
        const uint AUDIO_INPUT_FB__AnalogSerialOutput__ = 18;
        InOutArray<AnalogOutput> AUDIO_INPUT_FB;
        /// <summary>
        /// Digital feedback arrays continue in 16-wide blocks: HDMI CEC 2 to 17, HDBT CEC 18 to 33,
        /// SPDIF mute 34 to 49, audio mute 50 to 65, EQ 66 to 81.
        /// </summary>
        const uint CEC_PWR_HDMI_FB__DigitalOutput__ = 2;
        InOutArray<DigitalOutput> CEC_PWR_HDMI_FB;
        const uint CEC_PWR_HDBT_FB__DigitalOutput__ = 18;
        InOutArray<DigitalOutput> CEC_PWR_HDBT_FB;
        const uint VOLUME_FB__AnalogSerialOutput__ = 34;
        InOutArray<AnalogOutput> VOLUME_FB;
        const uint MUTE_SPDIF_FB__DigitalOutput__ = 34;
        InOutArray<DigitalOutput> MUTE_SPDIF_FB;
        const uint MUTE_AUDIO_FB__DigitalOutput__ = 50;
        InOutArray<DigitalOutput> MUTE_AUDIO_FB;
        const uint EQ_FB__DigitalOutput__ = 66;
        InOutArray<DigitalOutput> EQ_FB;
        /// <summary>
        /// Parameters take their own join range, 10 to 12, apart from the signal joins.
        /// </summary>
        const uint IPADDRESS__Parameter__ = 10;
        /// <summary>
        /// An empty value makes FunctionMain choose the serial connection. Any other text is passed
        /// with PORT to CreateTCPConnection.
        /// </summary>
        StringParameter IPADDRESS;
        const uint PORT__Parameter__ = 11;
        UShortParameter PORT;
        const uint MODEL_ID__Parameter__ = 12;
        /// <summary>
        /// Compared as exact text: "H2X" selects 16 channels and the HDMI feedback in the CEC
        /// all-on loop, and "H2A" selects the single HDMI feedback after that loop. Any other value
        /// gives 4 channels.
        /// </summary>
        StringParameter MODEL_ID;
        
        
        
        
        
        
        
        /// <summary>
        /// Created in LogosSimplSharpInitialize. Every input handler calls into it, and it calls
        /// back into this class through the delegates assigned in FunctionMain.
        /// </summary>
        private Rebrand_CS.AVSwitchCS AVSWITCHCSINSTANCE;
        /// <summary>
        /// Held only while RX is being drained, so one event at a time removes text from the
        /// buffer.
        /// </summary>
        private UserModuleClass_DALVARIX.__CMutex__ STRING_MUTEX;
        /// <summary>
        /// Held around SetSerialRx, so one drained batch at a time is handed to the instance, in
        /// the order the batches were drained.
        /// </summary>
        private UserModuleClass_DALVARIX.__CMutex__ WORK_MUTEX;
        /// <summary>
        /// Created in LogosSplusInitialize and published through NVRAM. It declares no fields of
        /// its own.
        /// </summary>
        SplusNVRAM _SplusNVRAM = null;
        /// <summary>
        /// Assigned to TheSerialTXDelegate. The instance calls it with text to send, and the text
        /// is copied unchanged to the TX output. Like every callback below it, this method starts
        /// with SplusSimplSharpDelegateThreadStartCode instead of SplusThreadStartCode, because the
        /// call comes from the instance and not from a signal event, so there is no SignalEventArgs
        /// to pass.
        /// </summary>
        public void SERIALTXSIMPL ( SimplSharpString TOSEND ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 92;
                TX  .UpdateValue ( TOSEND  .ToString()  ) ; 
                
                
            }
            finally { ObjectFinallyHandler(); }
            }
            
        /// <summary>
        /// Assigned to ConnectionStatusDelegate. The status text the instance reports appears on
        /// CONNECTION_STATUS as given.
        /// </summary>
        public void CONNECTIONSTATUSFUNC ( SimplSharpString CONNSTATUS ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 97;
                CONNECTION_STATUS  .UpdateValue ( CONNSTATUS  .ToString()  ) ; 
                
                
            }
            finally { ObjectFinallyHandler(); }
            }
            
        /// <summary>
        /// Assigned to ConnectionStateDelegate. The instance's state number is written straight to
        /// the CONNECTION_STATE digital output.
        /// </summary>
        public void CONNECTIONSTATEFUNC ( ushort CONNSTATE ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 103;
                CONNECTION_STATE. Value = (ushort) ( CONNSTATE ) ; 
                
                
            }
            finally { ObjectFinallyHandler(); }
            }
            
        public void AUDIOOUTPUTTOINPUTFUNC ( ushort O , ushort I ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 108;
                AUDIO_INPUT_FB [ O]. Value = (ushort) ( I ) ; 
                
                
            }
            finally { ObjectFinallyHandler(); }
            }
            
        public void VIDEOOUTPUTTOINPUTFUNC ( ushort O , ushort I ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 113;
                VIDEO_INPUT_FB [ O]. Value = (ushort) ( I ) ; 
                
                
            }
            finally { ObjectFinallyHandler(); }
            }
            
        /// <summary>
        /// Assigned to CECPowerHDMIDelegate and also called by both CEC all-outputs handlers. V is
        /// 1 or 0 in those handlers and is written to CEC_PWR_HDMI_FB at position O.
        /// </summary>
        public void CECPOWERHDMIFUNC ( ushort O , ushort V ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 118;
                CEC_PWR_HDMI_FB [ O]. Value = (ushort) ( V ) ; 
                
                
            }
            finally { ObjectFinallyHandler(); }
            }
            
        /// <summary>
        /// Assigned to CECPowerHDBTDelegate and also called by both CEC all-outputs handlers, which
        /// set the HDBT feedback for every output from 1 to TOTALCHANNELS.
        /// </summary>
        public void CECPOWERHDBTFUNC ( ushort O , ushort V ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 123;
                CEC_PWR_HDBT_FB [ O]. Value = (ushort) ( V ) ; 
                
                
            }
            finally { ObjectFinallyHandler(); }
            }
            
        /// <summary>
        /// Assigned to VolumeDelegate and called from nowhere else here, so VOLUME_FB changes only
        /// when the instance reports a level. The volume input handlers do not write it themselves.
        /// </summary>
        public void VOLUMEFUNC ( ushort O , ushort V ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 128;
                VOLUME_FB [ O]. Value = (ushort) ( V ) ; 
                
                
            }
            finally { ObjectFinallyHandler(); }
            }
            
        /// <summary>
        /// Assigned to MuteSFDIFDelegate. The mute all-outputs handlers call it together with
        /// MUTEAUDIOFUNC, so both mute feedback arrays move together for outputs 1 to
        /// TOTALCHANNELS.
        /// </summary>
        public void MUTESFDIFFUNC ( ushort O , ushort V ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 133;
                MUTE_SPDIF_FB [ O]. Value = (ushort) ( V ) ; 
                
                
            }
            finally { ObjectFinallyHandler(); }
            }
            
        /// <summary>
        /// Assigned to MuteAudioDelegate. It writes V to MUTE_AUDIO_FB at position O, both for the
        /// instance's reports and for the mute all-outputs loops.
        /// </summary>
        public void MUTEAUDIOFUNC ( ushort O , ushort V ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 139;
                MUTE_AUDIO_FB [ O]. Value = (ushort) ( V ) ; 
                
                
            }
            finally { ObjectFinallyHandler(); }
            }
            
        /// <summary>
        /// Assigned to EQDelegate and also called by both EQ all-outputs handlers. It writes V to
        /// EQ_FB at position O.
        /// </summary>
        public void EQFUNC ( ushort O , ushort V ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                
                __context__.SourceCodeLine = 144;
                EQ_FB [ O]. Value = (ushort) ( V ) ; 
                
                
            }
            finally { ObjectFinallyHandler(); }
            }
            
        /// <summary>
        /// Runs on each serial change of RX. It drains everything buffered so far into CMD and
        /// hands it to the instance through SetSerialRx. Two mutexes keep separate events from
        /// draining at once and keep the drained batches in order on their way to the instance.
        /// </summary>
        object RX_OnChange_0 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                CrestronString CMD;
                // CMD can hold 60000 characters, the same as the RX buffer, so a full buffer can
                // be drained in one step.
                CMD  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 60000, this );
                
                
                __context__.SourceCodeLine = 153;
                // Taken before reading RX so that only one event removes text at a time. An event
                // that waits here finds only the text that arrived after the previous drain.
                STRING_MUTEX . WaitForMutex ( ) ; 
                __context__.SourceCodeLine = 154;
                // Removing Length(RX) characters takes exactly what the buffer holds at this
                // moment and returns it. For example, 12 buffered characters all move into CMD and
                // leave RX empty, and text arriving later stays for the next event.
                CMD  .UpdateValue ( Functions.Remove ( Functions.Length( RX ), RX )  ) ; 
                __context__.SourceCodeLine = 155;
                // CMD can be empty when an earlier event has already drained the text that
                // triggered this one. The else branch then only releases STRING_MUTEX.
                if ( Functions.TestForTrue  ( ( Functions.BoolToInt (!(0 == Functions.Length( CMD ))))  ) ) 
                    { 
                    __context__.SourceCodeLine = 157;
                    // WORK_MUTEX is taken before STRING_MUTEX is released. A later event that
                    // drains the next batch therefore cannot reach SetSerialRx ahead of this one.
                    // Releasing STRING_MUTEX first would let the two batches swap order.
                    WORK_MUTEX . WaitForMutex ( ) ; 
                    __context__.SourceCodeLine = 158;
                    STRING_MUTEX . ReleaseMutex ( ) ; 
                    __context__.SourceCodeLine = 159;
                    // The instance receives the raw drained text. Any splitting of that text into
                    // replies happens inside the instance, not here.
                    AVSWITCHCSINSTANCE . SetSerialRx ( CMD . ToString() ) ; 
                    __context__.SourceCodeLine = 161;
                    // Released before the pause, so the delay holds back only this event's thread
                    // and does not block the next batch from being handed over.
                    WORK_MUTEX . ReleaseMutex ( ) ; 
                    __context__.SourceCodeLine = 162;
                    Functions.Delay (  (int) ( 500 ) ) ; 
                    } 
                
                else 
                    {
                    // Without text there is nothing to pass on, so the only work is giving back
                    // the drain lock taken above.
                    __context__.SourceCodeLine = 166;
                    STRING_MUTEX . ReleaseMutex ( ) ; 
                    } 
                
                
                }
                
                catch (Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            
        }
        
    /// <summary>
    /// Sends the new input number to the instance with output 0, the form every all-outputs handler
    /// here uses. It then writes the same input to VIDEO_INPUT_FB for outputs 1 to TOTALCHANNELS
    /// without waiting for a report. With "H2X" all 16 elements change. With another model only
    /// elements 1 to 4 change and 5 to 16 keep their values.
    /// </summary>
    object SET_VIDEO_ALL_INPUT_OnChange_1 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
            ushort VINDEX = 0;
            
            
            __context__.SourceCodeLine = 175;
            AVSWITCHCSINSTANCE . SetVideoOutputToInput ( (ushort)( 0 ) , (ushort)( SET_VIDEO_ALL_INPUT  .UshortValue ) ) ; 
            __context__.SourceCodeLine = 177;
            // The step is fixed at 1, so the loop condition reduces to 1 <= VINDEX <=
            // TOTALCHANNELS. A TOTALCHANNELS of 0 skips the loop entirely.
            ushort __FN_FORSTART_VAL__1 = (ushort) ( 1 ) ;
            ushort __FN_FOREND_VAL__1 = (ushort)TOTALCHANNELS; 
            int __FN_FORSTEP_VAL__1 = (int)1; 
            for ( VINDEX  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (VINDEX  >= __FN_FORSTART_VAL__1) && (VINDEX  <= __FN_FOREND_VAL__1) ) : ( (VINDEX  <= __FN_FORSTART_VAL__1) && (VINDEX  >= __FN_FOREND_VAL__1) ) ; VINDEX  += (ushort)__FN_FORSTEP_VAL__1) 
                { 
                __context__.SourceCodeLine = 179;
                VIDEOOUTPUTTOINPUTFUNC ( (ushort)( VINDEX ), (ushort)( SET_VIDEO_ALL_INPUT  .UshortValue )) ; 
                __context__.SourceCodeLine = 177;
                } 
            
            
            }
            
            catch (Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__SignalEventArg__); }
        return this;
        
    }
    
/// <summary>
/// Same pattern as the video handler: output 0 goes to the instance, then AUDIO_INPUT_FB elements 1
/// to TOTALCHANNELS are set to the new input at once.
/// </summary>
object SET_AUDIO_ALL_INPUT_OnChange_2 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort VINDEX = 0;
        
        
        __context__.SourceCodeLine = 188;
        AVSWITCHCSINSTANCE . SetAudioOutputToInput ( (ushort)( 0 ) , (ushort)( SET_AUDIO_ALL_INPUT  .UshortValue ) ) ; 
        __context__.SourceCodeLine = 190;
        // Same bounds as the other all-outputs loops: positions 1 to TOTALCHANNELS, none while it
        // is 0.
        ushort __FN_FORSTART_VAL__1 = (ushort) ( 1 ) ;
        ushort __FN_FOREND_VAL__1 = (ushort)TOTALCHANNELS; 
        int __FN_FORSTEP_VAL__1 = (int)1; 
        for ( VINDEX  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (VINDEX  >= __FN_FORSTART_VAL__1) && (VINDEX  <= __FN_FOREND_VAL__1) ) : ( (VINDEX  <= __FN_FORSTART_VAL__1) && (VINDEX  >= __FN_FOREND_VAL__1) ) ; VINDEX  += (ushort)__FN_FORSTEP_VAL__1) 
            { 
            __context__.SourceCodeLine = 192;
            AUDIOOUTPUTTOINPUTFUNC ( (ushort)( VINDEX ), (ushort)( SET_AUDIO_ALL_INPUT  .UshortValue )) ; 
            __context__.SourceCodeLine = 190;
            } 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Only forwards the level with output 0. Unlike the routing handlers it sets no feedback, so
/// VOLUME_FB waits for the instance to report levels through VOLUMEFUNC.
/// </summary>
object SET_VOLUME_ALL_OnChange_3 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        
        __context__.SourceCodeLine = 196;
        AVSWITCHCSINSTANCE . SetVolume ( (ushort)( 0 ) , (ushort)( SET_VOLUME_ALL  .UshortValue ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends power-on with output 0 and third argument 0, then sets feedback by model. With "H2X", HDMI
/// and HDBT feedback for outputs 1 to 16 turn on. With "H2A", HDBT feedback 1 to 4 and HDMI
/// feedback 1 only turn on. With any other model, HDBT 1 to 4 turn on and no HDMI feedback changes.
/// </summary>
object SET_CEC_PWR_ALL_ON_OnPush_4 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort J = 0;
        
        
        __context__.SourceCodeLine = 203;
        AVSWITCHCSINSTANCE . SetCECPower ( (ushort)( 0 ) , (ushort)( 1 ) , (ushort)( 0 ) ) ; 
        __context__.SourceCodeLine = 205;
        ushort __FN_FORSTART_VAL__1 = (ushort) ( 1 ) ;
        ushort __FN_FOREND_VAL__1 = (ushort)TOTALCHANNELS; 
        int __FN_FORSTEP_VAL__1 = (int)1; 
        for ( J  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (J  >= __FN_FORSTART_VAL__1) && (J  <= __FN_FOREND_VAL__1) ) : ( (J  <= __FN_FORSTART_VAL__1) && (J  >= __FN_FOREND_VAL__1) ) ; J  += (ushort)__FN_FORSTEP_VAL__1) 
            { 
            __context__.SourceCodeLine = 207;
            // HDMI feedback is set inside the loop only when MODEL_ID is exactly "H2X". For every
            // other model this branch is skipped on every pass.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (MODEL_ID == "H2X"))  ) ) 
                {
                __context__.SourceCodeLine = 209;
                CECPOWERHDMIFUNC ( (ushort)( J ), (ushort)( 1 )) ; 
                }
            
            __context__.SourceCodeLine = 211;
            // HDBT feedback is set for every output the loop visits, whatever the model.
            CECPOWERHDBTFUNC ( (ushort)( J ), (ushort)( 1 )) ; 
            __context__.SourceCodeLine = 205;
            } 
        
        __context__.SourceCodeLine = 213;
        // Checked once after the loop, so for "H2A" only the first HDMI feedback element is set,
        // whatever TOTALCHANNELS is.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (MODEL_ID == "H2A"))  ) ) 
            {
            __context__.SourceCodeLine = 215;
            CECPOWERHDMIFUNC ( (ushort)( 1 ), (ushort)( 1 )) ; 
            }
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends power-off with output 0 and third argument 0. It then clears both HDMI and HDBT feedback
/// for outputs 1 to TOTALCHANNELS with no model check, so it can clear HDMI elements that the
/// all-on handler did not set.
/// </summary>
object SET_CEC_PWR_ALL_OFF_OnPush_5 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort K = 0;
        
        
        __context__.SourceCodeLine = 223;
        AVSWITCHCSINSTANCE . SetCECPower ( (ushort)( 0 ) , (ushort)( 0 ) , (ushort)( 0 ) ) ; 
        __context__.SourceCodeLine = 225;
        ushort __FN_FORSTART_VAL__1 = (ushort) ( 1 ) ;
        ushort __FN_FOREND_VAL__1 = (ushort)TOTALCHANNELS; 
        int __FN_FORSTEP_VAL__1 = (int)1; 
        for ( K  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (K  >= __FN_FORSTART_VAL__1) && (K  <= __FN_FOREND_VAL__1) ) : ( (K  <= __FN_FORSTART_VAL__1) && (K  >= __FN_FOREND_VAL__1) ) ; K  += (ushort)__FN_FORSTEP_VAL__1) 
            { 
            __context__.SourceCodeLine = 227;
            CECPOWERHDMIFUNC ( (ushort)( K ), (ushort)( 0 )) ; 
            __context__.SourceCodeLine = 228;
            CECPOWERHDBTFUNC ( (ushort)( K ), (ushort)( 0 )) ; 
            __context__.SourceCodeLine = 225;
            } 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends mute-on with output 0 and third argument 0, then sets both SPDIF and audio mute feedback
/// to 1 for outputs 1 to TOTALCHANNELS. The per-output handlers pass 1 for SPDIF and 2 for audio
/// instead of 0.
/// </summary>
object SET_MUTE_AUDIO_ALL_ON_OnPush_6 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort L = 0;
        
        
        __context__.SourceCodeLine = 240;
        AVSWITCHCSINSTANCE . SetMute ( (ushort)( 0 ) , (ushort)( 1 ) , (ushort)( 0 ) ) ; 
        __context__.SourceCodeLine = 242;
        ushort __FN_FORSTART_VAL__1 = (ushort) ( 1 ) ;
        ushort __FN_FOREND_VAL__1 = (ushort)TOTALCHANNELS; 
        int __FN_FORSTEP_VAL__1 = (int)1; 
        for ( L  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (L  >= __FN_FORSTART_VAL__1) && (L  <= __FN_FOREND_VAL__1) ) : ( (L  <= __FN_FORSTART_VAL__1) && (L  >= __FN_FOREND_VAL__1) ) ; L  += (ushort)__FN_FORSTEP_VAL__1) 
            { 
            __context__.SourceCodeLine = 244;
            MUTESFDIFFUNC ( (ushort)( L ), (ushort)( 1 )) ; 
            __context__.SourceCodeLine = 245;
            MUTEAUDIOFUNC ( (ushort)( L ), (ushort)( 1 )) ; 
            __context__.SourceCodeLine = 242;
            } 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Mirror of the mute all-on handler: the instance gets (0, 0, 0), and both mute feedback arrays
/// are cleared for outputs 1 to TOTALCHANNELS.
/// </summary>
object SET_MUTE_AUDIO_ALL_OFF_OnPush_7 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort M = 0;
        
        
        __context__.SourceCodeLine = 253;
        AVSWITCHCSINSTANCE . SetMute ( (ushort)( 0 ) , (ushort)( 0 ) , (ushort)( 0 ) ) ; 
        __context__.SourceCodeLine = 255;
        ushort __FN_FORSTART_VAL__1 = (ushort) ( 1 ) ;
        ushort __FN_FOREND_VAL__1 = (ushort)TOTALCHANNELS; 
        int __FN_FORSTEP_VAL__1 = (int)1; 
        for ( M  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (M  >= __FN_FORSTART_VAL__1) && (M  <= __FN_FOREND_VAL__1) ) : ( (M  <= __FN_FORSTART_VAL__1) && (M  >= __FN_FOREND_VAL__1) ) ; M  += (ushort)__FN_FORSTEP_VAL__1) 
            { 
            __context__.SourceCodeLine = 257;
            MUTESFDIFFUNC ( (ushort)( M ), (ushort)( 0 )) ; 
            __context__.SourceCodeLine = 258;
            MUTEAUDIOFUNC ( (ushort)( M ), (ushort)( 0 )) ; 
            __context__.SourceCodeLine = 255;
            } 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Enables EQ with output 0, then sets EQ_FB to 1 for outputs 1 to TOTALCHANNELS. Each pass writes
/// the same value to the same element twice, so the result equals a single write.
/// </summary>
object SET_EQ_ALL_ON_OnPush_8 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort N = 0;
        
        
        __context__.SourceCodeLine = 266;
        AVSWITCHCSINSTANCE . EnableEQ ( (ushort)( 0 ) , (ushort)( 1 ) ) ; 
        __context__.SourceCodeLine = 268;
        ushort __FN_FORSTART_VAL__1 = (ushort) ( 1 ) ;
        ushort __FN_FOREND_VAL__1 = (ushort)TOTALCHANNELS; 
        int __FN_FORSTEP_VAL__1 = (int)1; 
        for ( N  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (N  >= __FN_FORSTART_VAL__1) && (N  <= __FN_FOREND_VAL__1) ) : ( (N  <= __FN_FORSTART_VAL__1) && (N  >= __FN_FOREND_VAL__1) ) ; N  += (ushort)__FN_FORSTEP_VAL__1) 
            { 
            __context__.SourceCodeLine = 270;
            EQFUNC ( (ushort)( N ), (ushort)( 1 )) ; 
            __context__.SourceCodeLine = 271;
            EQFUNC ( (ushort)( N ), (ushort)( 1 )) ; 
            __context__.SourceCodeLine = 268;
            } 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Disables EQ with output 0 and clears EQ_FB for outputs 1 to TOTALCHANNELS, again writing each
/// element twice with the same value.
/// </summary>
object SET_EQ_ALL_OFF_OnPush_9 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort O = 0;
        
        
        __context__.SourceCodeLine = 279;
        AVSWITCHCSINSTANCE . EnableEQ ( (ushort)( 0 ) , (ushort)( 0 ) ) ; 
        __context__.SourceCodeLine = 281;
        ushort __FN_FORSTART_VAL__1 = (ushort) ( 1 ) ;
        ushort __FN_FOREND_VAL__1 = (ushort)TOTALCHANNELS; 
        int __FN_FORSTEP_VAL__1 = (int)1; 
        for ( O  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (O  >= __FN_FORSTART_VAL__1) && (O  <= __FN_FOREND_VAL__1) ) : ( (O  <= __FN_FORSTART_VAL__1) && (O  >= __FN_FOREND_VAL__1) ) ; O  += (ushort)__FN_FORSTEP_VAL__1) 
            { 
            __context__.SourceCodeLine = 283;
            EQFUNC ( (ushort)( O ), (ushort)( 0 )) ; 
            __context__.SourceCodeLine = 284;
            EQFUNC ( (ushort)( O ), (ushort)( 0 )) ; 
            __context__.SourceCodeLine = 281;
            } 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// One handler serves all 16 elements of SET_VIDEO_INPUT. GetLastModifiedArrayIndex gives the
/// 1-based position of the element that changed. For example, a change on join 7 gives 3, and (3,
/// new value) goes to the instance. No feedback is written here, so VIDEO_INPUT_FB follows the
/// instance's report.
/// </summary>
object SET_VIDEO_INPUT_OnChange_10 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 292;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 293;
        AVSWITCHCSINSTANCE . SetVideoOutputToInput ( (ushort)( OI ) , (ushort)( SET_VIDEO_INPUT[ OI ]  .UshortValue ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Same per-element pattern for audio routing: the changed position and its value go to
/// SetAudioOutputToInput, and AUDIO_INPUT_FB waits for the instance's report.
/// </summary>
object SET_AUDIO_INPUT_OnChange_11 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 299;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 300;
        AVSWITCHCSINSTANCE . SetAudioOutputToInput ( (ushort)( OI ) , (ushort)( SET_AUDIO_INPUT[ OI ]  .UshortValue ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends the changed element's position and level to SetVolume. Output positions start at 1, which
/// keeps them apart from the 0 used by SET_VOLUME_ALL.
/// </summary>
object SET_VOLUME_OnChange_12 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 307;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 308;
        AVSWITCHCSINSTANCE . SetVolume ( (ushort)( OI ) , (ushort)( SET_VOLUME[ OI ]  .UshortValue ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Pushes on any of the 16 elements reach this handler. It sends (position, 1, 1): in this class a
/// third argument of 1 always comes from the HDMI arrays, 2 from the HDBT arrays and 0 from the
/// all-outputs handlers.
/// </summary>
object SET_CEC_PWR_HDMI_ON_OnPush_13 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 316;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 317;
        AVSWITCHCSINSTANCE . SetCECPower ( (ushort)( OI ) , (ushort)( 1 ) , (ushort)( 1 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends (position, 1, 2) for the pushed HDBT element. CEC_PWR_HDBT_FB changes only when the
/// instance reports back.
/// </summary>
object SET_CEC_PWR_HDBT_ON_OnPush_14 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 323;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 324;
        AVSWITCHCSINSTANCE . SetCECPower ( (ushort)( OI ) , (ushort)( 1 ) , (ushort)( 2 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends (position, 0, 1) to turn off HDMI CEC power for the pushed output. HDMI feedback is left
/// to the instance's report.
/// </summary>
object SET_CEC_PWR_HDMI_OFF_OnPush_15 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 331;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 332;
        AVSWITCHCSINSTANCE . SetCECPower ( (ushort)( OI ) , (ushort)( 0 ) , (ushort)( 1 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends (position, 0, 2) to turn off HDBT CEC power for the pushed output.
/// </summary>
object SET_CEC_PWR_HDBT_OFF_OnPush_16 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 339;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 340;
        AVSWITCHCSINSTANCE . SetCECPower ( (ushort)( OI ) , (ushort)( 0 ) , (ushort)( 2 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends (position, 1, 1). For SetMute in this class the third argument is 1 from the SPDIF arrays,
/// 2 from the audio arrays and 0 from the all-outputs handlers.
/// </summary>
object SET_MUTE_SPDIF_ON_OnPush_17 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 347;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 348;
        AVSWITCHCSINSTANCE . SetMute ( (ushort)( OI ) , (ushort)( 1 ) , (ushort)( 1 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends (position, 1, 2) to mute the audio of the pushed output. MUTE_AUDIO_FB follows through
/// MUTEAUDIOFUNC when the instance reports.
/// </summary>
object SET_MUTE_AUDIO_ON_OnPush_18 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 354;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 355;
        AVSWITCHCSINSTANCE . SetMute ( (ushort)( OI ) , (ushort)( 1 ) , (ushort)( 2 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends (position, 0, 1) to unmute SPDIF for the pushed output.
/// </summary>
object SET_MUTE_SPDIF_OFF_OnPush_19 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 362;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 363;
        AVSWITCHCSINSTANCE . SetMute ( (ushort)( OI ) , (ushort)( 0 ) , (ushort)( 1 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends (position, 0, 2) to unmute audio for the pushed output.
/// </summary>
object SET_MUTE_AUDIO_OFF_OnPush_20 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 370;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 371;
        AVSWITCHCSINSTANCE . SetMute ( (ushort)( OI ) , (ushort)( 0 ) , (ushort)( 2 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends (position, 1) to EnableEQ. Position 1 to 16 addresses one output, in contrast with the 0
/// sent by the EQ all-outputs handlers.
/// </summary>
object SET_EQ_ON_OnPush_21 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 378;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 379;
        AVSWITCHCSINSTANCE . EnableEQ ( (ushort)( OI ) , (ushort)( 1 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends (position, 0) to EnableEQ for the pushed output. EQ_FB waits for the instance's report.
/// </summary>
object SET_EQ_OFF_OnPush_22 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 385;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 386;
        AVSWITCHCSINSTANCE . EnableEQ ( (ushort)( OI ) , (ushort)( 0 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Save preset arrays are 20 wide, so the value sent to SetPreset is the pushed element's position,
/// 1 to 20, and never 0.
/// </summary>
object SAVE_PRESET_OnPush_23 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 392;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 393;
        AVSWITCHCSINSTANCE . SetPreset ( (ushort)( OI ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Passes the pushed position, 1 to 20, to RecallPreset. Any feedback from the recall arrives
/// through the instance's callbacks.
/// </summary>
object RECALL_PRESET_OnPush_24 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        ushort OI = 0;
        
        
        __context__.SourceCodeLine = 400;
        OI = (ushort) ( Functions.GetLastModifiedArrayIndex( __SignalEventArg__ ) ) ; 
        __context__.SourceCodeLine = 401;
        AVSWITCHCSINSTANCE . RecallPreset ( (ushort)( OI ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Passes 1 to SetAudioSWMode. The off handler below passes 0, so these two pushes are the only way
/// this mode is set from here.
/// </summary>
object SET_AUDIOSW_MODE_ON_OnPush_25 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        
        __context__.SourceCodeLine = 407;
        AVSWITCHCSINSTANCE . SetAudioSWMode ( (ushort)( 1 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Passes 0 to SetAudioSWMode, the counterpart of the on handler above.
/// </summary>
object SET_AUDIOSW_MODE_OFF_OnPush_26 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        
        __context__.SourceCodeLine = 412;
        AVSWITCHCSINSTANCE . SetAudioSWMode ( (ushort)( 0 ) ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// The whole console string, up to 256 characters, goes to the instance on every change. No parsing
/// happens here.
/// </summary>
object CONSOLE_COMMAND_OnChange_27 ( Object __EventInfo__ )

    { 
    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        
        __context__.SourceCodeLine = 417;
        AVSWITCHCSINSTANCE . ConsoleCommand ( CONSOLE_COMMAND . ToString() ) ; 
        
        
        }
        
        catch (Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Runs once the module starts. It attaches all eleven callbacks, sets TOTALCHANNELS from MODEL_ID,
/// opens either a TCP or a serial connection and finally reports the model to the instance. The
/// callbacks are attached before the connection is created, so any report the instance raises once
/// connected already has a handler to reach.
/// </summary>
public override object FunctionMain (  object __obj__ ) 
    { 
    try
    {
        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
        
        
        __context__.SourceCodeLine = 423;
        // Returns only after the signals and the instance exist. The assignments below dereference
        // AVSWITCHCSINSTANCE, which LogosSimplSharpInitialize creates.
        WaitForInitializationComplete ( ) ; 
        __context__.SourceCodeLine = 424;
        // Each delegate is paired with the public method whose feedback it drives. Swapping two of
        // these pairs would send the instance's reports to the wrong outputs.
        AVSWITCHCSINSTANCE . TheSerialTXDelegate = SERIALTXSIMPL; 
        __context__.SourceCodeLine = 425;
        AVSWITCHCSINSTANCE . ConnectionStatusDelegate = CONNECTIONSTATUSFUNC; 
        __context__.SourceCodeLine = 426;
        AVSWITCHCSINSTANCE . ConnectionStateDelegate = CONNECTIONSTATEFUNC; 
        __context__.SourceCodeLine = 427;
        AVSWITCHCSINSTANCE . AudioOutputToInputDelegate = AUDIOOUTPUTTOINPUTFUNC; 
        __context__.SourceCodeLine = 428;
        AVSWITCHCSINSTANCE . VideoOutputToInputDelegate = VIDEOOUTPUTTOINPUTFUNC; 
        __context__.SourceCodeLine = 429;
        AVSWITCHCSINSTANCE . CECPowerHDMIDelegate = CECPOWERHDMIFUNC; 
        __context__.SourceCodeLine = 430;
        AVSWITCHCSINSTANCE . CECPowerHDBTDelegate = CECPOWERHDBTFUNC; 
        __context__.SourceCodeLine = 431;
        AVSWITCHCSINSTANCE . VolumeDelegate = VOLUMEFUNC; 
        __context__.SourceCodeLine = 432;
        AVSWITCHCSINSTANCE . MuteSFDIFDelegate = MUTESFDIFFUNC; 
        __context__.SourceCodeLine = 433;
        AVSWITCHCSINSTANCE . MuteAudioDelegate = MUTEAUDIOFUNC; 
        __context__.SourceCodeLine = 434;
        AVSWITCHCSINSTANCE . EQDelegate = EQFUNC; 
        __context__.SourceCodeLine = 436;
        // Exact text match: "H2X" gives 16 channels, and any other value, empty included, gives 4.
        // The all-outputs loops read this value, so setting it after those inputs have already
        // fired leaves their earlier feedback loops empty.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (MODEL_ID == "H2X"))  ) ) 
            { 
            __context__.SourceCodeLine = 437;
            TOTALCHANNELS = (ushort) ( 16 ) ; 
            } 
        
        else 
            { 
            __context__.SourceCodeLine = 439;
            TOTALCHANNELS = (ushort) ( 4 ) ; 
            } 
        
        __context__.SourceCodeLine = 441;
        // A non-empty IPADDRESS together with PORT opens a TCP connection. With an empty one the
        // instance uses its serial path, whose outgoing text reaches TX through SERIALTXSIMPL and
        // whose incoming text arrives through RX and SetSerialRx.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (IPADDRESS != ""))  ) ) 
            { 
            __context__.SourceCodeLine = 442;
            AVSWITCHCSINSTANCE . CreateTCPConnection ( IPADDRESS . ToString() , (ushort)( PORT  .Value) ) ; 
            } 
        
        else 
            { 
            __context__.SourceCodeLine = 444;
            AVSWITCHCSINSTANCE . CreateSerialConnection ( ) ; 
            } 
        
        __context__.SourceCodeLine = 447;
        // The model text is passed after the connection is created. The local channel count above
        // is derived separately, from the same MODEL_ID.
        AVSWITCHCSINSTANCE . WhichModel ( MODEL_ID . ToString() ) ; 
        
        
        }
        
        catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(); }
    return __obj__;
    }
    
/// <summary>
/// Builds every signal object with its join number and adds it to the list for its kind, keyed by
/// that number. It then attaches the event handlers and sets up NVRAM. Array elements are stored at
/// position i+1 because InOutArray positions start at 1, matching GetLastModifiedArrayIndex and the
/// 1 to TOTALCHANNELS loops. Input array elements also receive their array's base join.
/// </summary>
public override void LogosSplusInitialize()
{
    // Socket information with one entry is created and its host-name resolver is handed to
    // InitialParametersClass.
    SocketInfo __socketinfo__ = new SocketInfo( 1, this );
    InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
    _SplusNVRAM = new SplusNVRAM( this );
    
    SET_CEC_PWR_ALL_ON = new Crestron.Logos.SplusObjects.DigitalInput( SET_CEC_PWR_ALL_ON__DigitalInput__, this );
    m_DigitalInputList.Add( SET_CEC_PWR_ALL_ON__DigitalInput__, SET_CEC_PWR_ALL_ON );
    
    SET_CEC_PWR_ALL_OFF = new Crestron.Logos.SplusObjects.DigitalInput( SET_CEC_PWR_ALL_OFF__DigitalInput__, this );
    m_DigitalInputList.Add( SET_CEC_PWR_ALL_OFF__DigitalInput__, SET_CEC_PWR_ALL_OFF );
    
    SET_MUTE_AUDIO_ALL_ON = new Crestron.Logos.SplusObjects.DigitalInput( SET_MUTE_AUDIO_ALL_ON__DigitalInput__, this );
    m_DigitalInputList.Add( SET_MUTE_AUDIO_ALL_ON__DigitalInput__, SET_MUTE_AUDIO_ALL_ON );
    
    SET_MUTE_AUDIO_ALL_OFF = new Crestron.Logos.SplusObjects.DigitalInput( SET_MUTE_AUDIO_ALL_OFF__DigitalInput__, this );
    m_DigitalInputList.Add( SET_MUTE_AUDIO_ALL_OFF__DigitalInput__, SET_MUTE_AUDIO_ALL_OFF );
    
    SET_EQ_ALL_ON = new Crestron.Logos.SplusObjects.DigitalInput( SET_EQ_ALL_ON__DigitalInput__, this );
    m_DigitalInputList.Add( SET_EQ_ALL_ON__DigitalInput__, SET_EQ_ALL_ON );
    
    SET_EQ_ALL_OFF = new Crestron.Logos.SplusObjects.DigitalInput( SET_EQ_ALL_OFF__DigitalInput__, this );
    m_DigitalInputList.Add( SET_EQ_ALL_OFF__DigitalInput__, SET_EQ_ALL_OFF );
    
    SET_AUDIOSW_MODE_ON = new Crestron.Logos.SplusObjects.DigitalInput( SET_AUDIOSW_MODE_ON__DigitalInput__, this );
    m_DigitalInputList.Add( SET_AUDIOSW_MODE_ON__DigitalInput__, SET_AUDIOSW_MODE_ON );
    
    SET_AUDIOSW_MODE_OFF = new Crestron.Logos.SplusObjects.DigitalInput( SET_AUDIOSW_MODE_OFF__DigitalInput__, this );
    m_DigitalInputList.Add( SET_AUDIOSW_MODE_OFF__DigitalInput__, SET_AUDIOSW_MODE_OFF );
    
    // The loop index i runs 0 to 15. It gives join 8 + i and array position i + 1, so position 1
    // is join 8 and position 16 is join 23. The other 16-wide arrays repeat this with their own
    // base numbers.
    SET_CEC_PWR_HDMI_ON = new InOutArray<DigitalInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_CEC_PWR_HDMI_ON[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( SET_CEC_PWR_HDMI_ON__DigitalInput__ + i, SET_CEC_PWR_HDMI_ON__DigitalInput__, this );
        m_DigitalInputList.Add( SET_CEC_PWR_HDMI_ON__DigitalInput__ + i, SET_CEC_PWR_HDMI_ON[i+1] );
    }
    
    SET_CEC_PWR_HDBT_ON = new InOutArray<DigitalInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_CEC_PWR_HDBT_ON[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( SET_CEC_PWR_HDBT_ON__DigitalInput__ + i, SET_CEC_PWR_HDBT_ON__DigitalInput__, this );
        m_DigitalInputList.Add( SET_CEC_PWR_HDBT_ON__DigitalInput__ + i, SET_CEC_PWR_HDBT_ON[i+1] );
    }
    
    SET_CEC_PWR_HDMI_OFF = new InOutArray<DigitalInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_CEC_PWR_HDMI_OFF[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( SET_CEC_PWR_HDMI_OFF__DigitalInput__ + i, SET_CEC_PWR_HDMI_OFF__DigitalInput__, this );
        m_DigitalInputList.Add( SET_CEC_PWR_HDMI_OFF__DigitalInput__ + i, SET_CEC_PWR_HDMI_OFF[i+1] );
    }
    
    SET_CEC_PWR_HDBT_OFF = new InOutArray<DigitalInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_CEC_PWR_HDBT_OFF[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( SET_CEC_PWR_HDBT_OFF__DigitalInput__ + i, SET_CEC_PWR_HDBT_OFF__DigitalInput__, this );
        m_DigitalInputList.Add( SET_CEC_PWR_HDBT_OFF__DigitalInput__ + i, SET_CEC_PWR_HDBT_OFF[i+1] );
    }
    
    SET_MUTE_SPDIF_ON = new InOutArray<DigitalInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_MUTE_SPDIF_ON[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( SET_MUTE_SPDIF_ON__DigitalInput__ + i, SET_MUTE_SPDIF_ON__DigitalInput__, this );
        m_DigitalInputList.Add( SET_MUTE_SPDIF_ON__DigitalInput__ + i, SET_MUTE_SPDIF_ON[i+1] );
    }
    
    SET_MUTE_AUDIO_ON = new InOutArray<DigitalInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_MUTE_AUDIO_ON[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( SET_MUTE_AUDIO_ON__DigitalInput__ + i, SET_MUTE_AUDIO_ON__DigitalInput__, this );
        m_DigitalInputList.Add( SET_MUTE_AUDIO_ON__DigitalInput__ + i, SET_MUTE_AUDIO_ON[i+1] );
    }
    
    SET_MUTE_SPDIF_OFF = new InOutArray<DigitalInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_MUTE_SPDIF_OFF[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( SET_MUTE_SPDIF_OFF__DigitalInput__ + i, SET_MUTE_SPDIF_OFF__DigitalInput__, this );
        m_DigitalInputList.Add( SET_MUTE_SPDIF_OFF__DigitalInput__ + i, SET_MUTE_SPDIF_OFF[i+1] );
    }
    
    SET_MUTE_AUDIO_OFF = new InOutArray<DigitalInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_MUTE_AUDIO_OFF[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( SET_MUTE_AUDIO_OFF__DigitalInput__ + i, SET_MUTE_AUDIO_OFF__DigitalInput__, this );
        m_DigitalInputList.Add( SET_MUTE_AUDIO_OFF__DigitalInput__ + i, SET_MUTE_AUDIO_OFF[i+1] );
    }
    
    SET_EQ_ON = new InOutArray<DigitalInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_EQ_ON[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( SET_EQ_ON__DigitalInput__ + i, SET_EQ_ON__DigitalInput__, this );
        m_DigitalInputList.Add( SET_EQ_ON__DigitalInput__ + i, SET_EQ_ON[i+1] );
    }
    
    SET_EQ_OFF = new InOutArray<DigitalInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_EQ_OFF[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( SET_EQ_OFF__DigitalInput__ + i, SET_EQ_OFF__DigitalInput__, this );
        m_DigitalInputList.Add( SET_EQ_OFF__DigitalInput__ + i, SET_EQ_OFF[i+1] );
    }
    
    // Presets use 20 elements instead of 16, which is why SAVE_PRESET spans 168 to 187 and
    // RECALL_PRESET begins at 188.
    SAVE_PRESET = new InOutArray<DigitalInput>( 20, this );
    for( uint i = 0; i < 20; i++ )
    {
        SAVE_PRESET[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( SAVE_PRESET__DigitalInput__ + i, SAVE_PRESET__DigitalInput__, this );
        m_DigitalInputList.Add( SAVE_PRESET__DigitalInput__ + i, SAVE_PRESET[i+1] );
    }
    
    RECALL_PRESET = new InOutArray<DigitalInput>( 20, this );
    for( uint i = 0; i < 20; i++ )
    {
        RECALL_PRESET[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( RECALL_PRESET__DigitalInput__ + i, RECALL_PRESET__DigitalInput__, this );
        m_DigitalInputList.Add( RECALL_PRESET__DigitalInput__ + i, RECALL_PRESET[i+1] );
    }
    
    CONNECTION_STATE = new Crestron.Logos.SplusObjects.DigitalOutput( CONNECTION_STATE__DigitalOutput__, this );
    m_DigitalOutputList.Add( CONNECTION_STATE__DigitalOutput__, CONNECTION_STATE );
    
    SET_AUDIOSW_MODE_FB = new Crestron.Logos.SplusObjects.DigitalOutput( SET_AUDIOSW_MODE_FB__DigitalOutput__, this );
    m_DigitalOutputList.Add( SET_AUDIOSW_MODE_FB__DigitalOutput__, SET_AUDIOSW_MODE_FB );
    
    // Output array elements are built with only their own join number. Only the input arrays
    // receive the extra base-join argument.
    CEC_PWR_HDMI_FB = new InOutArray<DigitalOutput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        CEC_PWR_HDMI_FB[i+1] = new Crestron.Logos.SplusObjects.DigitalOutput( CEC_PWR_HDMI_FB__DigitalOutput__ + i, this );
        m_DigitalOutputList.Add( CEC_PWR_HDMI_FB__DigitalOutput__ + i, CEC_PWR_HDMI_FB[i+1] );
    }
    
    CEC_PWR_HDBT_FB = new InOutArray<DigitalOutput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        CEC_PWR_HDBT_FB[i+1] = new Crestron.Logos.SplusObjects.DigitalOutput( CEC_PWR_HDBT_FB__DigitalOutput__ + i, this );
        m_DigitalOutputList.Add( CEC_PWR_HDBT_FB__DigitalOutput__ + i, CEC_PWR_HDBT_FB[i+1] );
    }
    
    MUTE_SPDIF_FB = new InOutArray<DigitalOutput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        MUTE_SPDIF_FB[i+1] = new Crestron.Logos.SplusObjects.DigitalOutput( MUTE_SPDIF_FB__DigitalOutput__ + i, this );
        m_DigitalOutputList.Add( MUTE_SPDIF_FB__DigitalOutput__ + i, MUTE_SPDIF_FB[i+1] );
    }
    
    MUTE_AUDIO_FB = new InOutArray<DigitalOutput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        MUTE_AUDIO_FB[i+1] = new Crestron.Logos.SplusObjects.DigitalOutput( MUTE_AUDIO_FB__DigitalOutput__ + i, this );
        m_DigitalOutputList.Add( MUTE_AUDIO_FB__DigitalOutput__ + i, MUTE_AUDIO_FB[i+1] );
    }
    
    EQ_FB = new InOutArray<DigitalOutput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        EQ_FB[i+1] = new Crestron.Logos.SplusObjects.DigitalOutput( EQ_FB__DigitalOutput__ + i, this );
        m_DigitalOutputList.Add( EQ_FB__DigitalOutput__ + i, EQ_FB[i+1] );
    }
    
    // Single analog inputs take joins 2 to 4. The analog arrays then begin at 5, after RX at 0 and
    // CONSOLE_COMMAND at 1.
    SET_VIDEO_ALL_INPUT = new Crestron.Logos.SplusObjects.AnalogInput( SET_VIDEO_ALL_INPUT__AnalogSerialInput__, this );
    m_AnalogInputList.Add( SET_VIDEO_ALL_INPUT__AnalogSerialInput__, SET_VIDEO_ALL_INPUT );
    
    SET_AUDIO_ALL_INPUT = new Crestron.Logos.SplusObjects.AnalogInput( SET_AUDIO_ALL_INPUT__AnalogSerialInput__, this );
    m_AnalogInputList.Add( SET_AUDIO_ALL_INPUT__AnalogSerialInput__, SET_AUDIO_ALL_INPUT );
    
    SET_VOLUME_ALL = new Crestron.Logos.SplusObjects.AnalogInput( SET_VOLUME_ALL__AnalogSerialInput__, this );
    m_AnalogInputList.Add( SET_VOLUME_ALL__AnalogSerialInput__, SET_VOLUME_ALL );
    
    SET_VIDEO_INPUT = new InOutArray<AnalogInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_VIDEO_INPUT[i+1] = new Crestron.Logos.SplusObjects.AnalogInput( SET_VIDEO_INPUT__AnalogSerialInput__ + i, SET_VIDEO_INPUT__AnalogSerialInput__, this );
        m_AnalogInputList.Add( SET_VIDEO_INPUT__AnalogSerialInput__ + i, SET_VIDEO_INPUT[i+1] );
    }
    
    SET_AUDIO_INPUT = new InOutArray<AnalogInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_AUDIO_INPUT[i+1] = new Crestron.Logos.SplusObjects.AnalogInput( SET_AUDIO_INPUT__AnalogSerialInput__ + i, SET_AUDIO_INPUT__AnalogSerialInput__, this );
        m_AnalogInputList.Add( SET_AUDIO_INPUT__AnalogSerialInput__ + i, SET_AUDIO_INPUT[i+1] );
    }
    
    SET_VOLUME = new InOutArray<AnalogInput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        SET_VOLUME[i+1] = new Crestron.Logos.SplusObjects.AnalogInput( SET_VOLUME__AnalogSerialInput__ + i, SET_VOLUME__AnalogSerialInput__, this );
        m_AnalogInputList.Add( SET_VOLUME__AnalogSerialInput__ + i, SET_VOLUME[i+1] );
    }
    
    VIDEO_INPUT_FB = new InOutArray<AnalogOutput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        VIDEO_INPUT_FB[i+1] = new Crestron.Logos.SplusObjects.AnalogOutput( VIDEO_INPUT_FB__AnalogSerialOutput__ + i, this );
        m_AnalogOutputList.Add( VIDEO_INPUT_FB__AnalogSerialOutput__ + i, VIDEO_INPUT_FB[i+1] );
    }
    
    AUDIO_INPUT_FB = new InOutArray<AnalogOutput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        AUDIO_INPUT_FB[i+1] = new Crestron.Logos.SplusObjects.AnalogOutput( AUDIO_INPUT_FB__AnalogSerialOutput__ + i, this );
        m_AnalogOutputList.Add( AUDIO_INPUT_FB__AnalogSerialOutput__ + i, AUDIO_INPUT_FB[i+1] );
    }
    
    VOLUME_FB = new InOutArray<AnalogOutput>( 16, this );
    for( uint i = 0; i < 16; i++ )
    {
        VOLUME_FB[i+1] = new Crestron.Logos.SplusObjects.AnalogOutput( VOLUME_FB__AnalogSerialOutput__ + i, this );
        m_AnalogOutputList.Add( VOLUME_FB__AnalogSerialOutput__ + i, VOLUME_FB[i+1] );
    }
    
    CONSOLE_COMMAND = new Crestron.Logos.SplusObjects.StringInput( CONSOLE_COMMAND__AnalogSerialInput__, 256, this );
    m_StringInputList.Add( CONSOLE_COMMAND__AnalogSerialInput__, CONSOLE_COMMAND );
    
    TX = new Crestron.Logos.SplusObjects.StringOutput( TX__AnalogSerialOutput__, this );
    m_StringOutputList.Add( TX__AnalogSerialOutput__, TX );
    
    CONNECTION_STATUS = new Crestron.Logos.SplusObjects.StringOutput( CONNECTION_STATUS__AnalogSerialOutput__, this );
    m_StringOutputList.Add( CONNECTION_STATUS__AnalogSerialOutput__, CONNECTION_STATUS );
    
    // RX is registered in the string input list even though it is a buffer. Its 60000-character
    // capacity is matched by CMD in RX_OnChange_0.
    RX = new Crestron.Logos.SplusObjects.BufferInput( RX__AnalogSerialInput__, 60000, this );
    m_StringInputList.Add( RX__AnalogSerialInput__, RX );
    
    PORT = new Crestron.Logos.SplusObjects.UShortParameter( PORT__Parameter__, this );
    m_ParameterList.Add( PORT__Parameter__, PORT );
    
    IPADDRESS = new Crestron.Logos.SplusObjects.StringParameter( IPADDRESS__Parameter__, this );
    m_ParameterList.Add( IPADDRESS__Parameter__, IPADDRESS );
    
    MODEL_ID = new Crestron.Logos.SplusObjects.StringParameter( MODEL_ID__Parameter__, this );
    m_ParameterList.Add( MODEL_ID__Parameter__, MODEL_ID );
    
    
    // Analog and serial inputs react to every value change. Digital inputs below react only to a
    // push, so releasing a button triggers nothing.
    RX.OnSerialChange.Add( new InputChangeHandlerWrapper( RX_OnChange_0, false ) );
    
    SET_VIDEO_ALL_INPUT.OnAnalogChange.Add( new InputChangeHandlerWrapper( SET_VIDEO_ALL_INPUT_OnChange_1, false ) );
    SET_AUDIO_ALL_INPUT.OnAnalogChange.Add( new InputChangeHandlerWrapper( SET_AUDIO_ALL_INPUT_OnChange_2, false ) );
    SET_VOLUME_ALL.OnAnalogChange.Add( new InputChangeHandlerWrapper( SET_VOLUME_ALL_OnChange_3, false ) );
    SET_CEC_PWR_ALL_ON.OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_CEC_PWR_ALL_ON_OnPush_4, false ) );
    SET_CEC_PWR_ALL_OFF.OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_CEC_PWR_ALL_OFF_OnPush_5, false ) );
    SET_MUTE_AUDIO_ALL_ON.OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_MUTE_AUDIO_ALL_ON_OnPush_6, false ) );
    SET_MUTE_AUDIO_ALL_OFF.OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_MUTE_AUDIO_ALL_OFF_OnPush_7, false ) );
    SET_EQ_ALL_ON.OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_EQ_ALL_ON_OnPush_8, false ) );
    SET_EQ_ALL_OFF.OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_EQ_ALL_OFF_OnPush_9, false ) );
    // The same handler is attached to each of the 16 elements, which is why each per-element
    // handler recovers the element through GetLastModifiedArrayIndex.
    for( uint i = 0; i < 16; i++ )
        SET_VIDEO_INPUT[i+1].OnAnalogChange.Add( new InputChangeHandlerWrapper( SET_VIDEO_INPUT_OnChange_10, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_AUDIO_INPUT[i+1].OnAnalogChange.Add( new InputChangeHandlerWrapper( SET_AUDIO_INPUT_OnChange_11, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_VOLUME[i+1].OnAnalogChange.Add( new InputChangeHandlerWrapper( SET_VOLUME_OnChange_12, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_CEC_PWR_HDMI_ON[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_CEC_PWR_HDMI_ON_OnPush_13, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_CEC_PWR_HDBT_ON[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_CEC_PWR_HDBT_ON_OnPush_14, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_CEC_PWR_HDMI_OFF[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_CEC_PWR_HDMI_OFF_OnPush_15, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_CEC_PWR_HDBT_OFF[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_CEC_PWR_HDBT_OFF_OnPush_16, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_MUTE_SPDIF_ON[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_MUTE_SPDIF_ON_OnPush_17, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_MUTE_AUDIO_ON[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_MUTE_AUDIO_ON_OnPush_18, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_MUTE_SPDIF_OFF[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_MUTE_SPDIF_OFF_OnPush_19, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_MUTE_AUDIO_OFF[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_MUTE_AUDIO_OFF_OnPush_20, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_EQ_ON[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_EQ_ON_OnPush_21, false ) );
        
    for( uint i = 0; i < 16; i++ )
        SET_EQ_OFF[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_EQ_OFF_OnPush_22, false ) );
        
    // Attaches the save handler to all 20 preset elements, one more loop bound than the 16-wide
    // arrays above.
    for( uint i = 0; i < 20; i++ )
        SAVE_PRESET[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SAVE_PRESET_OnPush_23, false ) );
        
    for( uint i = 0; i < 20; i++ )
        RECALL_PRESET[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( RECALL_PRESET_OnPush_24, false ) );
        
    SET_AUDIOSW_MODE_ON.OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_AUDIOSW_MODE_ON_OnPush_25, false ) );
    SET_AUDIOSW_MODE_OFF.OnDigitalPush.Add( new InputChangeHandlerWrapper( SET_AUDIOSW_MODE_OFF_OnPush_26, false ) );
    CONSOLE_COMMAND.OnSerialChange.Add( new InputChangeHandlerWrapper( CONSOLE_COMMAND_OnChange_27, false ) );
    
    // With no fields declared in SplusNVRAM, this builds an empty attribute list before the
    // structure is published as NVRAM.
    _SplusNVRAM.PopulateCustomAttributeList( true );
    
    NVRAM = _SplusNVRAM;
    
}

/// <summary>
/// Creates the two mutexes used by RX_OnChange_0 and the device instance that every handler and
/// FunctionMain call. None of them is assigned anywhere else in this class.
/// </summary>
public override void LogosSimplSharpInitialize()
{
    STRING_MUTEX  = new UserModuleClass_DALVARIX.__CMutex__();
    WORK_MUTEX  = new UserModuleClass_DALVARIX.__CMutex__();
    AVSWITCHCSINSTANCE = new Rebrand_CS.AVSwitchCS();
    
    
}

/// <summary>
/// Passes the instance name, reference ID and string encoding to SplusObject unchanged. Every
/// signal and object is set up later by the initialize methods, not here.
/// </summary>
public UserModuleClass_DALVARIX ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}

/// <summary>
/// Returns 1 for a null reference and 0 otherwise, an integer result instead of a bool.
/// </summary>
public int IsNull ( object obj)
    {
    return (obj == null) ? 1 : 0;
    }
    
    /// <summary>
    /// Marked with SplusStructAttribute and declares no members, so the module keeps no values of
    /// its own in NVRAM.
    /// </summary>
    [SplusStructAttribute(-1, true, false)]
    public class SplusNVRAM : SplusStructureBase
    {
    
        public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ){}
        
        
    };
    
    /// <summary>
    /// Wraps CEvent so that Reset, Set and Wait return 1 for true and 0 for false instead of bool.
    /// Wait passes its millisecond timeout straight through.
    /// </summary>
    public class __CEvent__ : CEvent
    {
        public __CEvent__() {}
        public void Close() { base.Close(); }
        public int Reset() { return base.Reset() ? 1 : 0; }
        public int Set() { return base.Set() ? 1 : 0; }
        public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
    }
    /// <summary>
    /// Wraps CMutex the same way: WaitForMutex returns 1 when the underlying call returns true and
    /// 0 otherwise. RX_OnChange_0 calls it without checking that value.
    /// </summary>
    public class __CMutex__ : CMutex
    {
        public __CMutex__() {}
        public void Close() { base.Close(); }
        public void ReleaseMutex() { base.ReleaseMutex(); }
        public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
     }

}

}
