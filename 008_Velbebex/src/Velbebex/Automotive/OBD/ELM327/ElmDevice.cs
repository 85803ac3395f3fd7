/*
 * Drives an ELM327 adapter over a serial port. The private constructor opens the port, trying
 * 38400, 9600 and then 115200 baud, and accepts a rate only if a reset command gets a reply; it
 * then turns echo off, sends an AutoProtocolSelectRequest and a first PID request, and reads the
 * vehicle protocol. Every exchange goes through SendRequest, which writes a command plus carriage
 * return and polls the port until CheckAndFilterResponse sees the prompt. FilterResponse records
 * the adapter error in a static field shared by all instances, and a no-data error throws
 * NoDataException.
 */
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.ELM327;
using Velbebex.Automotive.VehicleCommunicationInterfaceDetection;
using System;

using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using QuavoRix;
using System.Runtime.CompilerServices;

namespace Velbebex.Automotive.OBD.ELM327
{
    public sealed class ElmDevice : ObdiiDevice
    {
        #region -   Constant Variables   -

        private const int OpeningTimeout = 5000;
        /// <summary>
        /// A reply counts as complete only when its last line ends with this prompt.
        /// </summary>
        private const string EndPrompt = ">";
        private const string CommandEol = "\r";
        /// <summary>
        /// Its characters ':' and ' ' each split a reply line into hex tokens, so "41 0D 32" gives
        /// three bytes.
        /// </summary>
        private const string WhiteSpaceLiteral = ": ";
        private const int TimeoutForNormalRequests = 3000;
        /// <summary>
        /// PID requests and the reset sent while opening the port wait this long, 5000 ms.
        /// </summary>
        private const int TimeoutForPortWriting = OpeningTimeout;
        /// <summary>
        /// Per-call port read timeout; the overall wait is enforced by the polling loop in
        /// SendRequest.
        /// </summary>
        private const int ReadTimeout = 100;

        #endregion

        /// <summary>
        /// FilterResponse sets these from whole reply lines; several texts, including an empty
        /// line, share NoData.
        /// </summary>
        public enum ElmError
        {
            /// <summary>
            /// The request was OK.
            /// </summary>
            Ok = 0,

            ActivityAlert = 1, 
            BufferFull = 2, 
            BusBusy = 3,
            BusError = 4, 
            CanError = 5, 
            DataError = 6,
            FeedbackError = 7, 
            LowPowerAlert = 8, 
            LowVoltageReset = 9,
            NoData = 10, 
            RxError = 11, 
            Stopped = 12, 
            UnableToConnect = 13, 
            MisunderstoodCommand = 14,
            ElmDisconnected = 15
        }

        #region -   Fields   -

        private readonly System.Threading.CancellationToken cancellationToken;
        /// <summary>
        /// Static, so every instance and thread shares one error state; FilterResponse overwrites
        /// it on each line it sees.
        /// </summary>
        private static ElmError error = ElmError.ElmDisconnected;
        /// <summary>
        /// Changed only through Interlocked; nonzero while any wrapped method of any instance is
        /// running.
        /// </summary>
        private static int methodExecutionIndicator = 0;

        private static System.Threading.CancellationTokenSource cancellationSource = new System.Threading.CancellationTokenSource();
        /// <summary>
        /// A static cancellation token source for ELM devices.
        /// </summary>
        public static System.Threading.CancellationTokenSource CancellationSource
        { 
            get { return cancellationSource; }
            // ConnectToVehicleCommunicationInterface replaces the source on each call. A device
            // keeps the token it was built with, so cancelling the current source reaches only the
            // latest device.
            private set { cancellationSource = value; }
        }

        private readonly ObdiiProtocol obdiiProtocol;
        private SerialPort serialPort;

        #endregion

        #region -   Constructors   -

        /// <summary>
        /// Errors in the setup are caught and traced, and they close the port, leaving serialPort
        /// null, which callers detect through DeviceIsConnected.
        /// </summary>
        private ElmDevice(string portName, Func<bool> enableObdLoggingFunction, System.Threading.CancellationToken cancellationToken)
            : base(enableObdLoggingFunction)
        {
            // Each wrapped method raises the counter on entry and lowers it in finally, so the
            // counter drops back even when the method throws.
            IncrementMethodExecutionIndicator();

            try
            {
                this.cancellationToken = cancellationToken;

                // Rates are tried in this order, and a later one only after the earlier one fails;
                // if all three fail, serialPort is null and the setup below is skipped.
                if (!this.OpenSerialPort(portName, 38400))
                {
                    if (!this.OpenSerialPort(portName, 9600))
                    {
                        // The result of this last attempt is not checked; the null test below
                        // covers it.
                        this.OpenSerialPort(portName, 115200);
                    }
                }

                if (serialPort != null)
                {
                    EchoOffRequest echoOffRequest = new EchoOffRequest();
                    this.SendElmRequest(echoOffRequest, TimeoutForNormalRequests);
                    // A second echo-off is sent only when the first reply was "?".
                    if (error == ElmError.MisunderstoodCommand)
                        this.SendElmRequest(echoOffRequest, TimeoutForNormalRequests);

                    AutoProtocolSelectRequest autoProtocolSelectRequest = new AutoProtocolSelectRequest();
                    this.SendElmRequest(autoProtocolSelectRequest, TimeoutForNormalRequests);

                    // Here to capture supported service codes and pids must be done.
                    var initialiseRequest = new ObdiiPidsSupportedRequest((byte)0);
                    // The reply is discarded, but SendPidRequest throws on no reply, on no data or
                    // on a failed check, and the catch then closes the port.
                    this.SendPidRequest(initialiseRequest);

                    // Capture vehicle protocol.
                    ProtocolDescribeRequest protocolDescribeRequest = new ProtocolDescribeRequest();
                    // On failure, the throw reaches the catch below, which disposes the port, so
                    // the device reports not connected.
                    if (this.SendElmRequest(protocolDescribeRequest, TimeoutForNormalRequests))
                    {
                        this.obdiiProtocol = protocolDescribeRequest.Result;
                    }
                    else throw new Exception("Unable to capture vehicle protocol.");
                }
            }
            catch (Exception ex)
            {
                VciCommunicationHandler.TraceException("Error in ElmDevice constructor.", ex);
                this.DisposeOfSerialPort();
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
        }

        #endregion

        public static bool MethodExecuting
        {
            // True while the counter is above zero; e.g. two overlapping calls raise it to 2, and
            // it returns to 0 only after both finish.
            get { return methodExecutionIndicator > 0; }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void IncrementMethodExecutionIndicator()
        {
            System.Threading.Interlocked.Increment(ref methodExecutionIndicator);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void DecrementMethodExecutionIndicator()
        {
            System.Threading.Interlocked.Decrement(ref methodExecutionIndicator);
        }

        /// <summary>
        /// Split the response from the device into a list of strings, one per line of the Data.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string[] DivideResponseIntoLines(byte[] response, int length)
        {
            IncrementMethodExecutionIndicator();
            try
            {
                // Decodes the first length bytes as ASCII and splits on carriage returns, dropping
                // empty parts; line feeds stay and are removed later. E.g. "41 0D 32\r\r>" gives
                // ["41 0D 32", ">"].
                return Encoding.ASCII.GetString((byte[])response, 0, length).Split(CommandEol.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
        }

        /// <summary>
        /// Check the response from the device and return a list of strings, one per line of the Data.
        /// <para>Returns null if the response isn't complete or no data was received</para>
        /// </summary>
        /// <param name="bResponse"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string[] CheckAndFilterResponse(byte[] bResponse, int length)
        {
            IncrementMethodExecutionIndicator();
            try
            {
                string[] lines = DivideResponseIntoLines(bResponse, length);
                // At least two lines are needed and the last must end with the prompt, so a
                // partial read or a bare prompt is not complete.
                if (lines.Length > 1)
                {
                    if (lines[lines.Length - 1].EndsWith(EndPrompt))
                    {
                        var resultList = new List<string>();
                        foreach (string line in lines)
                        {
                            // Strips line feeds and the prompt, so the final prompt line becomes
                            // empty and is skipped.
                            string temp = line.Replace("\n", string.Empty).Replace(EndPrompt, string.Empty);
                            if (string.IsNullOrEmpty(temp)) { continue; }

                            if (temp == "SEARCHING...") continue;

                            string filtered = FilterResponse(temp);
                            // FilterResponse has just set error for this line, so a no-data line
                            // aborts the whole reply with NoDataException, even after lines that
                            // held data.
                            ThrowIfNoDataError();

                            if (!string.IsNullOrEmpty(filtered))
                            {
                                resultList.Add(filtered);
                            }
                        }

                        // A complete reply made only of error lines falls through to null, the
                        // same as an incomplete one, so SendRequest keeps polling until its
                        // timeout.
                        if (resultList.Count > 0)
                            return resultList.ToArray();
                    }
                }

                // The joined raw text is used only in the trace message below.
                string response = string.Empty;
                foreach (var line in lines)
                {
                    response += line;
                }

                if ((error != ElmError.Ok) && (error != ElmError.ElmDisconnected))
                {
                    Trace.WriteLine(String.Format("The ELM device has the error: {0}. The response from the device was: {1}", ElmDevice.error, response));
                }
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
            
            // Null tells SendRequest to keep reading.
            return null;
        }

        /// <summary>
        /// Reads the shared error, so it reports the latest line filtered by any thread.
        /// </summary>
        private static void ThrowIfNoDataError()
        {
            IncrementMethodExecutionIndicator();
            try
            {
                if (error == ElmError.NoData)
                {
                    throw new NoDataException();
                }
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
        }

        /// <summary>
        /// Attempts to communicate with the device on the PortName, and determine if there is an ELM device attached to the PortName is is intended for.
        /// </summary>
        /// <param name="vciAndProtocol"></param>
        /// <returns></returns>
        public static ElmDevice ConnectToVehicleCommunicationInterface(VciAndProtocol vciAndProtocol, Func<bool> enableObdLoggingFunction)
        {
            // A fresh source is made for each connection attempt.
            CancellationSource = new CancellationTokenSource();
            ElmVehicleCommunicationInterface elmVci = vciAndProtocol.VehicleCommunicationInterface as ElmVehicleCommunicationInterface;
            // Only ELM interfaces are handled; any other interface returns null.
            if (elmVci == null)
                return null;

            ElmDevice device = new ElmDevice(elmVci.SerialPortName, enableObdLoggingFunction, CancellationSource.Token);
            // A failed setup leaves the port null; the device is then disposed and null is
            // returned.
            if (device.DeviceIsConnected())
            {
                return device;
            }

            device.Dispose();
            return null;
        }

        /// <summary>
        /// Parses the hex tokens of each line and appends them in order, so ["41 0D 32"] gives
        /// [0x41, 0x0D, 0x32]. A token such as the "0" of "0:" is parsed too and kept as byte 0x00.
        /// A non-hex token or one above FF throws from byte.Parse. A request that implements
        /// IResponseModifier may reshape the list before ValidateResponse runs, and a failed check
        /// throws ConnectionException.
        /// </summary>
        public static byte[] ParseResponse(string[] response, IObdiiModeLowerRequest request)
        {
            IncrementMethodExecutionIndicator();
            try
            {
                List<byte> listResponse = new List<byte>();
                foreach (string line in response)
                {
                    List<byte> bLine = new List<byte>();
                    string[] hexBytes = line.Split(WhiteSpaceLiteral.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    foreach (string hexByte in hexBytes)
                    {
                        // HexNumber accepts tokens without a 0x prefix, so "0D" parses to 13.
                        bLine.Add(byte.Parse(hexByte, System.Globalization.NumberStyles.HexNumber));
                    }

                    listResponse.AddRange(bLine.ToArray());
                }

                if (request is IResponseModifier responseModifier)
                {
                    // The list from the modifier replaces the parsed one before validation.
                    listResponse = responseModifier.ModifyResponse(listResponse);
                }

                if (!request.ValidateResponse(listResponse))
                    throw new ConnectionException("No response from device");

                return listResponse.ToArray();
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
        }

        public override ObdiiProtocol ObdiiProtocol { get { return this.obdiiProtocol; } }

        /// <summary>
        /// A missing or unparsable reply throws instead of returning a default voltage.
        /// </summary>
        protected override float BatteryVoltage
        {
            get 
            {
                IncrementMethodExecutionIndicator();
                try
                {
                    float voltage = 0;
                    BatteryVoltageRequest context = new BatteryVoltageRequest();
                    if (!this.SendElmRequest(context, TimeoutForNormalRequests))
                        throw new Exception("Unable to gather the battery voltage.");
                    voltage = context.Result;
                    return voltage;
                }
                finally
                {
                    DecrementMethodExecutionIndicator();
                }
            }
        }

        private bool DeviceIsConnected()
        {
            // Connected means only that a port object is still held; the failure paths that
            // dispose it leave it null.
            return (this.serialPort != null);
        }

        /// <summary>
        /// Connect to the serial port according to the settings passed in. If communication unsuccessful it will return false, otherwise true.
        /// </summary>
        /// <param name="baudRate"></param>
        /// <returns></returns>
        private bool OpenSerialPort(string portName, int baudRate)
        {
            IncrementMethodExecutionIndicator();
            try
            {
                bool success = false;
                // A cancelled token closes any open port and skips the attempt.
                if (this.cancellationToken.IsCancellationRequested)
                {
                    this.DisposeOfSerialPort();
                    return success;
                }

                // Candidates are the name as given and then, if it ends in a lowercase 'c', the
                // name without it: "COM8c" tries "COM8c" and then "COM8".
                var caseList = new List<string>(2) { portName };
                const char c = 'c';
                if (portName.EndsWith(c.ToString()))
                {
                    var split_Port = portName.Remove(portName.Length - 1, 1);
                    caseList.Add(split_Port);
                }
                while (caseList.Count > 0)
                {
                    // Potentially Com8c exists, so we want to open Com8 because having the 
                    // extra 'c' crashes the computer as a port parameter.
                    var ExtractedPortName = caseList.ExtractAt(0);
                    {
                        // A new port object is made for each candidate; a failed earlier one was
                        // already disposed in the finally block.
                        this.serialPort = new SerialPort(ExtractedPortName, baudRate, Parity.None, 8, StopBits.One)
                        {
                            WriteTimeout = TimeoutForPortWriting
                        };
                        try
                        {
                            this.serialPort.Open();
                            ResetRequest getDeviceName = new ResetRequest();
                            // The reset reply is what proves an adapter is present; its last line
                            // becomes the device name.
                            if (this.serialPort.IsOpen && this.SendElmRequest(getDeviceName, TimeoutForPortWriting))
                            {
                                this.ObdiiDeviceName = getDeviceName.Result;
                                success = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            VciCommunicationHandler.TraceException("Failure opening serial port (" + ExtractedPortName +") for ELM communication.", ex);
                        }
                        finally
                        {
                            // Any failure, whether thrown or a missing reply, disposes the port,
                            // so it is null before the next candidate or baud rate.
                            if (!success)
                                this.DisposeOfSerialPort();
                        }
                    }
                    if (success)
                        break;
                }
                return success;
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
        }

        /// <summary>
        /// Send the request and process the response, if returned, into a byte array.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override byte[] SendPidRequest(IObdiiPidLowerRequest request)
        {
            IncrementMethodExecutionIndicator();
            try
            {
                // Throw if we don't have a device to communicate with.
                if (this.serialPort == null)
                {
                    throw new CommunicationInterfaceException();
                }

                // Throw if the serial port isn't open.
                if (!this.serialPort.IsOpen)
                {
                    throw new CommunicationInterfaceException();
                }

                // Perform the request. Throw if no response.
                string pidRequest = string.Format("{0:x2} {1:x2}", (byte)request.TestMode, request.Pid);
                // Uses the 5000 ms port-writing timeout as the total wait for the reply.
                var response = this.SendRequest(pidRequest, TimeoutForPortWriting);
                if (response == null)
                {
                    // Null means timeout, cancellation, or a port error that has already closed
                    // the port; a no-data reply throws NoDataException instead.
                    throw new ConnectionException("Failed to write to device");
                }

                // Convert to a hex list. 
                return ParseResponse(response, request);
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
        }

        #region -   Obdii Operations   -

        public override void AcquireVin(VinAcquisitionMethods enabledVinAcquisitionMethods, bool alsoRequestPinIfSupported)
        {
            IncrementMethodExecutionIndicator();
            try
            {
                if (enabledVinAcquisitionMethods.HasFlag(VinAcquisitionMethods.Obdii))
                {
                    try
                    {
                        ObdiiVin obdiiVin = new ObdiiVin();
                        // The protocol captured at construction is passed to the VIN request
                        // before it is sent.
                        obdiiVin.SetParameters(new object[] { this.obdiiProtocol });
                        byte[] response = this.SendPidRequest(obdiiVin);
                        if (response != null)
                        {
                            obdiiVin.InterpretRawResponseData(response);
                            this.VehicleId = obdiiVin.Result;
                        }
                        else
                        {
                            Trace.WriteLine("Unable to gather Vin from the vehicle using the Elm Device.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // All errors, including NoDataException, are traced and swallowed;
                        // VehicleId keeps its previous value.
                        VciCommunicationHandler.TraceException("Unable to gather Vin from the vehicle using the Elm Device.", ex);
                    }
                }
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
        }

        #endregion

        public bool SendElmRequest(IElmRequest request, int timeout)
        {
            IncrementMethodExecutionIndicator();
            try
            {
                var response = this.SendRequest(request.Tx, timeout);
                // ParseRx receives null when no complete reply arrived, and each request type
                // decides what that means; NoDataException passes through uncaught.
                return request.ParseRx(response);
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
        }

        /// <summary>
        /// Try to interpret the response and return it if the format is correct, null otherwise.
        /// <para>Will also interpret errors and set them to the current error code if supported.</para>
        /// </summary>
        /// <param name="responseLine"></param>
        /// <returns></returns>
        private static string FilterResponse(string responseLine)
        {
            IncrementMethodExecutionIndicator();
            try
            {
                // Matches whole lines only; any other text is treated as data.
                switch (responseLine)
                {
                    case "ACT ALERT":
                        error = ElmError.ActivityAlert;
                        return null;
                    case "?":
                        error = ElmError.MisunderstoodCommand;
                        return null;
                    case "BUS ERROR":
                        error = ElmError.BusError;
                        return null;
                    case "CAN ERROR":
                        error = ElmError.CanError;
                        return null;
                    case "<RX ERROR":
                        error = ElmError.RxError;
                        return null;
                    case "BUFFER FULL":
                        error = ElmError.BufferFull;
                        return null;
                    case "<DATA ERROR":
                    case "DATA ERROR":
                        error = ElmError.DataError;
                        return null;
                    case "BUS BUSY":
                        error = ElmError.BusBusy;
                        return null;
                    case "FB ERROR":
                        error = ElmError.FeedbackError;
                        return null;
                    case "LP ALERT":
                        error = ElmError.LowPowerAlert;
                        return null;
                    case "LV RESET":
                        error = ElmError.LowVoltageReset;
                        return null;
                    case "":
                    case "NO DATA":
                    case "STOPPED":
                    case "UNABLE TO CONNECT":
                        error = ElmError.NoData;
                        return null;
                    default:
                        break;
                }

                // Any unmatched line resets error to Ok, so error always describes the latest
                // line.
                error = ElmError.Ok;
                return responseLine;
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
        }

        public override void Dispose()
        {
            // Closes the port and clears the device name through DisposeOfSerialPort.
            this.DisposeOfSerialPort();
        }

        #region -   Private Functions   -

        /// <summary>
        /// Write the data, read the reply from the buffer and return it as lines. This will block for the timeout and if the reading is not complete will return null.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        private string[] SendRequest(string data, int timeout)
        {
            IncrementMethodExecutionIndicator();
            try
            {
                try
                {
                    // The timeout argument serves both as the port write timeout and as the budget
                    // of the polling loop below.
                    this.serialPort.WriteTimeout = timeout;
                    this.serialPort.ReadTimeout = ReadTimeout;
                    if(ObdLoggingEnabled)
                    {
                        TraceLog.LogTx(data);
                    }
                    // The carriage return ends the command for the adapter.
                    this.serialPort.Write(data + CommandEol);

                    System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                    byte[] bResponse = new byte[256];
                    int bytesRead = 0;
                    // Runs at least once, then polls without pausing until a complete reply
                    // arrives or the timeout passes, checking cancellation after every read.
                    do
                    {
                        // Reads only the bytes already waiting. The buffer starts at 256 bytes
                        // and grows when a longer reply arrives.
                        int bytesWaiting = this.serialPort.BytesToRead;
                        if (bytesRead + bytesWaiting > bResponse.Length)
                            Array.Resize(ref bResponse, Math.Max(bResponse.Length * 2, bytesRead + bytesWaiting));
                        // Read can return fewer bytes than requested; bytesRead advances by the
                        // count actually read.
                        bytesRead += this.serialPort.Read(bResponse, bytesRead, bytesWaiting);
                        if (cancellationToken.IsCancellationRequested)
                        {
                            // Cancellation returns null without closing the port.
                            return null;
                        }

                        // The whole buffer is decoded again on each pass, so completion is seen as
                        // soon as the prompt arrives.
                        var response = CheckAndFilterResponse(bResponse, bytesRead);
                        if (response != null)
                        {
                            if (ObdLoggingEnabled)
                            {
                                TraceLog.LogRxLines(response);
                            }
                            return response;
                        }

                    } while (sw.ElapsedMilliseconds <= timeout);

                    // There was no complete reply received.
                }
                catch (Exception ex)
                {
                    VciCommunicationHandler.TraceException("Error in port write/read", ex);
                    // Any exception here other than NoDataException closes the port. After that,
                    // later requests throw CommunicationInterfaceException until the device is
                    // reconnected.
                    if (ex is NoDataException)
                        throw;
                    DisposeOfSerialPort();
                }

                // Reached on timeout or after a port error.
                return null;
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
        }

        private void DisposeOfSerialPort()
        {
            IncrementMethodExecutionIndicator();
            try
            {
                // The device name is cleared together with the port, so a closed device reports no
                // name.
                ObdiiDeviceName = null;
                QuavoRix.Global.DisposeAndNull(ref this.serialPort);
            }
            catch (Exception ex)
            {
                // Disposal errors are traced and not rethrown, so callers in catch or finally
                // blocks are not interrupted.
                VciCommunicationHandler.TraceException("DisposeOfSerialPort", ex);
            }
            finally
            {
                DecrementMethodExecutionIndicator();
            }
        }

        #endregion
    }
}
