// Stand-in for Xam.Plugin.DeviceMotion: the phone's accelerometer, which the phone's `tilt X Y` moves.
using System;
using System.Collections.Generic;
using DeviceMotion.Plugin.Abstractions;

namespace DeviceMotion.Plugin.Abstractions
{
    public enum MotionSensorType
    {
        Accelerometer,
        Gyroscope,
        Magnetometer,
        Compass,
    }

    public enum MotionSensorDelay
    {
        Fastest = 0,
        Game = 20,
        Ui = 60,
        Default = 200,
    }

    public abstract class MotionValue
    {
    }

    public class MotionVector : MotionValue
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class SensorValueChangedEventArgs : EventArgs
    {
        public MotionSensorType SensorType { get; set; }
        public MotionValue Value { get; set; }
    }

    public delegate void SensorValueChangedEventHandler(object sender, SensorValueChangedEventArgs e);

    public interface IDeviceMotion
    {
        event SensorValueChangedEventHandler SensorValueChanged;
        void Start(MotionSensorType sensorType, MotionSensorDelay interval = MotionSensorDelay.Default);
        void Stop(MotionSensorType sensorType);
    }
}

namespace DeviceMotion.Plugin
{
    public static class CrossDeviceMotion
    {
        public static IDeviceMotion Current { get; } = new Accelerometer();
    }

    /// <summary>Keeps the phone's reading, upright until the first tilt, and reports it to its listeners after each Start and each tilt.</summary>
    public class Accelerometer : IDeviceMotion
    {
        readonly HashSet<MotionSensorType> started = new HashSet<MotionSensorType>();
        MotionVector reading = new MotionVector { X = 0, Y = 9.8 };

        public event SensorValueChangedEventHandler SensorValueChanged;

        /// <summary>Starts the sensor; its first sample reaches the listeners on the main thread.</summary>
        public void Start(MotionSensorType sensorType, MotionSensorDelay interval = MotionSensorDelay.Default)
        {
            started.Add(sensorType);
            Android.OS.Looper.MainLooper.Post(Report);
        }

        public void Stop(MotionSensorType sensorType) => started.Remove(sensorType);

        /// <summary>Gravity along the screen's X (to the right) and Y (up), in m/s²; the phone stays so until the next tilt.</summary>
        public void Tilt(double x, double y)
        {
            reading = new MotionVector { X = x, Y = y };
            Report();
        }

        void Report()
        {
            if (started.Contains(MotionSensorType.Accelerometer))
                SensorValueChanged?.Invoke(this, new SensorValueChangedEventArgs { SensorType = MotionSensorType.Accelerometer, Value = reading });
        }
    }
}
