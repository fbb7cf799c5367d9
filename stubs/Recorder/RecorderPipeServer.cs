/*
 * Stand-in for Recorder.exe, the outside program that records and encodes the screen for the whiteboard's
 * screen recorder (WhiteBoardView's Dialog/Recorder.cs starts it beside the program and talks to it over a named pipe).
 * It answers that pipe protocol and keeps the recorder state (initialized, running, paused, stopped) and
 * the settings sent to it; it captures and encodes nothing. While running it holds the output file open
 * (created empty), because the program watches that file's size.
 *
 * Protocol, one request then one answer: request = command byte, then its arguments (variable-length
 * arguments: element size byte, element count UInt16, elements from byte 4). Answer = Int32 result
 * (negative = failure), followed by a UInt32 for GET_STATUS (the state) and an Int32 for GET_EVENT.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace Recorder
{
    internal static class RecorderPipeServer
    {
        internal const string PipeName = "RecorderCommandPipe_{F2CFC41C-636D-4FAD-B65A-078AFC7E3C7E}";

        const byte INITIALIZE = 0x01;
        const byte DESTROY = 0x02;
        const byte GET_LASTERROR = 0x03;
        const byte GET_STATUS = 0x04;
        const byte SET_RECSCREENBOUNDS = 0x05;
        const byte SET_RECWINDOWBOUNDS = 0x06;
        const byte SET_OUTPUTINFO = 0x07;
        const byte SET_OUTPUTFILENAME = 0x08;
        const byte SET_WMVPROFILE = 0x09;
        const byte SET_AVIAUDIOREC = 0x0A;
        const byte SET_DPI = 0x0B;
        const byte RUN = 0x31;
        const byte PAUSE = 0x32;
        const byte STOP = 0x33;
        const byte RESTART = 0x34;
        const byte GET_EVENT = 0x35;
        const byte APPEXIT = 0xFF;

        // values of RecorderState in Dialog/Recorder.cs: 0 = not paused, 1 = paused
        const uint StateUnknown = 0;
        const uint StatePaused = 1;

        const int S_OK = 0;
        const int E_FAIL = unchecked((int)0x80004005);

        enum State { None, Initialized, Running, Paused }

        static State _state = State.None;
        static int _lastError = S_OK;
        static string _outputFilePath;
        static FileStream _output;

        internal static int Main(string[] args)
        {
            while (true)
            {
                using (var pipe = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte))
                {
                    pipe.WaitForConnection();
                    var buffer = new byte[2048];
                    while (pipe.IsConnected)
                    {
                        int length = pipe.Read(buffer, 0, buffer.Length);
                        if (length <= 0)
                        {
                            break;
                        }

                        byte[] answer = Handle(buffer, length);
                        pipe.Write(answer, 0, answer.Length);
                        pipe.Flush();
                        if (buffer[0] == APPEXIT)
                        {
                            CloseOutput();
                            return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs one request and returns its answer.
        /// </summary>
        internal static byte[] Handle(byte[] request, int length)
        {
            int result = S_OK;
            byte[] extra = null;
            switch (request[0])
            {
                case INITIALIZE:
                    CloseOutput();
                    _state = State.Initialized;
                    break;
                case DESTROY:
                    CloseOutput();
                    _state = State.None;
                    break;
                case GET_LASTERROR:
                    result = _lastError;
                    break;
                case GET_STATUS:
                    extra = BitConverter.GetBytes(_state == State.Paused ? StatePaused : StateUnknown);
                    break;
                case SET_RECSCREENBOUNDS:
                case SET_RECWINDOWBOUNDS:
                case SET_OUTPUTINFO:
                case SET_WMVPROFILE:
                case SET_AVIAUDIOREC:
                case SET_DPI:
                    result = (_state == State.Initialized) ? S_OK : E_FAIL;
                    break;
                case SET_OUTPUTFILENAME:
                    if (_state == State.Initialized && length > 4)
                    {
                        _outputFilePath = Encoding.Unicode.GetString(request, 4, length - 4).Split('\0')[0];
                    }
                    else
                    {
                        result = E_FAIL;
                    }
                    break;
                case RUN:
                    result = Run();
                    break;
                case PAUSE:
                    if (_state == State.Running)
                    {
                        _state = State.Paused;
                    }
                    else
                    {
                        result = E_FAIL;
                    }
                    break;
                case RESTART:
                    if (_state == State.Paused)
                    {
                        _state = State.Running;
                    }
                    else
                    {
                        result = E_FAIL;
                    }
                    break;
                case STOP:
                    CloseOutput();
                    if (_state != State.None)
                    {
                        _state = State.Initialized;
                    }
                    break;
                case GET_EVENT:
                    extra = BitConverter.GetBytes(0);
                    break;
                case APPEXIT:
                    break;
                default:
                    result = E_FAIL;
                    break;
            }

            if (result < 0)
            {
                _lastError = result;
            }

            var answer = new byte[4 + (extra != null ? extra.Length : 0)];
            BitConverter.GetBytes(result).CopyTo(answer, 0);
            if (extra != null)
            {
                extra.CopyTo(answer, 4);
            }
            return answer;
        }

        static int Run()
        {
            if (_state != State.Initialized || string.IsNullOrEmpty(_outputFilePath))
            {
                return E_FAIL;
            }

            try
            {
                _output = new FileStream(_outputFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            }
            catch (Exception)
            {
                return E_FAIL;
            }
            _state = State.Running;
            return S_OK;
        }

        static void CloseOutput()
        {
            if (_output != null)
            {
                _output.Dispose();
                _output = null;
            }
        }
    }
}
