using System;
using System.Windows.Ink;

namespace WhiteBoard.View
{
    /// <summary>
    /// Stores and reads per-stroke start and end times as custom property data, so the times stay
    /// attached to the stroke object itself.
    /// </summary>
    internal static class StrokeExtensions
    {
        /// <summary>
        /// Key for a stroke's start-time entry; the getter and setter must use the same key for a
        /// value to round-trip.
        /// </summary>
        private static Guid PROPID_START_TIME = new Guid("{54A9990C-4AA7-40BC-A1BC-9AD307AA4EC8}");
        private static Guid PROPID_END_TIME = new Guid("{FCBD7B37-6E25-4661-9C09-D122AC28F6EC}");


        /// <summary>
        /// Returns -1 when the stroke has no start time, so a missing time looks the same as one
        /// stored as -1.
        /// </summary>
        public static int GetStartTime(this Stroke stroke)
        {
            var startTime = stroke.ContainsPropertyData(PROPID_START_TIME) ? stroke.GetPropertyData(PROPID_START_TIME) : null;
            if (startTime == null)
            {
                return -1;
            }
            // Unboxes the stored object; a value not stored as an int would throw
            // InvalidCastException here.
            return (int)startTime;
        }

        /// <summary>
        /// Sets the start time.
        /// </summary>
        /// <param name="stroke">The stroke.</param>
        /// <param name="time">The time.</param>
        public static void SetStartTime(this Stroke stroke, int time)
        {
            stroke.AddPropertyData(PROPID_START_TIME, time);
        }

        /// <summary>
        /// Works like GetStartTime but uses the end-time key, and also returns -1 when no end time
        /// is stored.
        /// </summary>
        public static int GetEndTime(this Stroke stroke)
        {
            var endTime = stroke.ContainsPropertyData(PROPID_END_TIME) ? stroke.GetPropertyData(PROPID_END_TIME) : null;
            if (endTime == null)
            {
                return -1;
            }
            return (int)endTime;
        }

        /// <summary>
        /// Stores the time as an int, the type GetEndTime casts back to.
        /// </summary>
        public static void SetEndTime(this Stroke stroke, int time)
        {
            stroke.AddPropertyData(PROPID_END_TIME, time);
        }
    }

    /// <summary>
    /// Sorts the four screen rotations into horizontal (0, 180) and vertical (90, 270) pairs and
    /// maps each rotation to its angle in degrees.
    /// </summary>
    internal static class ScreenOrientationExtensions
    {
        public static bool IsHorizontal(this System.Windows.Forms.ScreenOrientation orientation)
        {
            return orientation == System.Windows.Forms.ScreenOrientation.Angle0 ||
                   orientation == System.Windows.Forms.ScreenOrientation.Angle180;
        }

        public static bool IsVertical(this System.Windows.Forms.ScreenOrientation orientation)
        {
            return orientation == System.Windows.Forms.ScreenOrientation.Angle90 ||
                   orientation == System.Windows.Forms.ScreenOrientation.Angle270;
        }

        public static int ToAngle(this System.Windows.Forms.ScreenOrientation orientation)
        {
            switch (orientation)
            {
                case System.Windows.Forms.ScreenOrientation.Angle0:
                    return 0;
                case System.Windows.Forms.ScreenOrientation.Angle90:
                    return 90;
                case System.Windows.Forms.ScreenOrientation.Angle180:
                    return 180;
                case System.Windows.Forms.ScreenOrientation.Angle270:
                    return 270;
                default:
                    // Any other value, such as an integer cast to the enum, throws instead of
                    // getting a default angle.
                    throw new ArgumentException();
            }
        }
    }
}
