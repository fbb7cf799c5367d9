/*
 * The pen and touch monitor as the program uses it: found through ServiceProvider under its name,
 * started, and fed through the InputMonitor stand-in (stubs/InputMonitor), whose
 * InputMonitorStub_PushEvent queues a raw input event for the monitor's polling thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using WhiteBoard.Model.Service.Input;
using WpfApplicationFramework.Service;
using Xunit;

namespace WhiteBoard.Tests.Input
{
    public class PenTouchMonitorTests
    {
        const int PenDown = 0x201, PenUp = 0x202, PenMove = 0x203, MouseWheel = 0x104;

        [StructLayout(LayoutKind.Sequential)]
        struct RawInputEvent
        {
            public int nEventType, nDeviceID, lLocationX, lLocationY;
            public uint dwSwitch;
            public float fPressureFactor;
            public int nPenType, nBatteryWeak, nRemotePen, nBackIR, nPenGeneration, nPanelSize, nMultiDisplay, nMouseWheelDelta;
            public uint dwTimestamp;
            public IntPtr hDevice;
            public uint dwVendorID, dwProductID, dwVersion;
        }

        [DllImport("InputMonitor.dll")]
        static extern int InputMonitorStub_PushEvent(int source, ref RawInputEvent ev);

        static void Feed(int type, int x, int y, uint vendor, uint product, int wheelDelta = -1)
        {
            var ev = new RawInputEvent
            {
                nEventType = type, nDeviceID = 3, lLocationX = x, lLocationY = y,
                dwSwitch = type == PenUp ? 0u : 1u, fPressureFactor = 1,
                nPenType = -1, nBatteryWeak = -1, nRemotePen = -1, nBackIR = -1, nPenGeneration = 1,
                nPanelSize = -1, nMultiDisplay = -1, nMouseWheelDelta = wheelDelta,
                dwTimestamp = (uint)Environment.TickCount, hDevice = (IntPtr)1,
                dwVendorID = vendor, dwProductID = product, dwVersion = 1,
            };
            Assert.Equal(0, InputMonitorStub_PushEvent(0, ref ev));
        }

        static IPenTouchMonitor GetMonitor()
        {
            // As App.Main sets the provider up: services are the WhiteBoard.*.dll beside the program.
            ServiceProvider.Default.SearchPaths.Clear();
            ServiceProvider.Default.SearchPaths.Add(AppDomain.CurrentDomain.BaseDirectory);
            ServiceProvider.Default.SearchPattern = "WhiteBoard.*.dll";
            return ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
        }

        [Fact]
        public void StartedMonitorRaisesPenAndWheelInputToSubscribers()
        {
            var monitor = GetMonitor();
            Assert.NotNull(monitor);
            try
            {
                var touches = new List<string>();
                var wheel = new ManualResetEventSlim();
                MouseWheelEventArgs wheelArgs = null;
                PenTouchEventHandler record = (s, e) => { lock (touches) touches.Add(e.EventType + " " + e.PenID + " " + e.Location.X + "," + e.Location.Y); };
                monitor.TouchDown += record;
                monitor.TouchMove += record;
                monitor.TouchUp += record;
                monitor.MouseWheel += (s, e) => { wheelArgs = e; wheel.Set(); };
                monitor.StartMonitoring();

                Feed(PenDown, 100, 200, 0x04DA, 0x390B);
                Feed(PenMove, 110, 205, 0x04DA, 0x390B);
                Feed(PenUp, 120, 210, 0x04DA, 0x390B);
                Feed(MouseWheel, 0, 0, 0x04DA, 0x3912, 120);

                Assert.True(wheel.Wait(5000));
                Assert.Equal(120, wheelArgs.Delta);
                Assert.Equal(HidDeviceID.PBPenAdapter2, wheelArgs.SourceDevice);
                lock (touches)
                {
                    Assert.Equal(new[] { "TouchDown Pen:3 100,200", "TouchMove Pen:3 110,205", "TouchUp Pen:3 120,210" }, touches);
                }
            }
            finally
            {
                monitor.Dispose();
            }
        }

        [Fact]
        public void PenInputIsDroppedWhenIgnoredOrFromAnotherDevice()
        {
            var monitor = GetMonitor();
            try
            {
                int touches = 0;
                var wheel = new ManualResetEventSlim();
                monitor.TouchDown += (s, e) => Interlocked.Increment(ref touches);
                monitor.TouchUp += (s, e) => Interlocked.Increment(ref touches);
                monitor.MouseWheel += (s, e) => wheel.Set();
                monitor.StartMonitoring();

                // A pen that is not the PB pen adapter is never raised.
                Feed(PenDown, 1, 1, 0x04DA, 0x3913);
                Feed(PenUp, 1, 1, 0x04DA, 0x3913);
                // Nor is the PB pen while pen input is ignored.
                monitor.SetFlags(monitor.GetFlags() | PenTouchMonitorFlags.IgnorePenInput);
                Feed(PenDown, 2, 2, 0x04DA, 0x390B);
                Feed(PenUp, 2, 2, 0x04DA, 0x390B);
                // The wheel event behind them shows that they have been handled.
                Feed(MouseWheel, 0, 0, 0x04DA, 0x3912, -120);

                Assert.True(wheel.Wait(5000));
                Assert.Equal(0, touches);
            }
            finally
            {
                monitor.Dispose();
            }
        }

        [Fact]
        public void DisposedMonitorIsNotHandedOutAgain()
        {
            // The first-run dialog disposes the monitor before the main window asks for it.
            var first = GetMonitor();
            first.StartMonitoring();
            first.Dispose();

            var second = GetMonitor();
            try
            {
                Assert.NotSame(first, second);
                var down = new ManualResetEventSlim();
                second.TouchDown += (s, e) => down.Set();
                second.StartMonitoring();
                Feed(PenDown, 5, 5, 0x04DA, 0x390B);
                Assert.True(down.Wait(5000));
            }
            finally
            {
                second.Dispose();
            }
        }
    }
}
