// Stand-in for Plugin.DeviceSensors (package not served here): this machine has no accelerometer, so
// Accelerometer.IsSupported is false, StartReading starts nothing and no reading comes.
using System;

namespace Plugin.DeviceSensors
{
    public class MotionVector
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class DeviceSensor<T>
    {
        public bool IsSupported => false;
        public T LastReading { get; }
        public event EventHandler<T> OnReadingChanged;

        public void StartReading(int readingRate) { }
    }

    public class DeviceSensors
    {
        public DeviceSensor<MotionVector> Accelerometer { get; } = new DeviceSensor<MotionVector>();
    }

    public static class CrossDeviceSensors
    {
        public static DeviceSensors Current { get; } = new DeviceSensors();
    }
}
