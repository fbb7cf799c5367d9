/*
 * Multi-value converter that picks the recorder's status text from a paused flag and a running
 * flag.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

using WhiteBoard.Model.DrawingObject;
using WhiteBoard.View.Resource.String.ScreenRecord;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(Object[]), typeof(string))]
    class RecorderStatusTextValueConverter : WpfApplicationFramework.View.MultiValueConverterBase
    {
        protected override Object OnConvert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Boolean isPaused = (Boolean)values[0];
                Boolean isRunning = (Boolean)values[1];

                // Running wins over paused, so both flags true shows the running text; with
                // neither set the stopped text is shown, and bad input gives null.
                if (isRunning) return State.Running;
                if (isPaused) return State.Paused;
                return State.Stopped;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
