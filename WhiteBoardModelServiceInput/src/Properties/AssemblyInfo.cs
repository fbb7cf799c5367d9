/*
 * Declares the assembly's service, so that ServiceProvider finds PenTouchMonitor by its name.
 */
using WpfApplicationFramework.Service;
using WhiteBoard.Model.Service.Input;

[assembly: ServiceEntry(typeof(PenTouchMonitor))]
