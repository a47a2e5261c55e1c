using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;

namespace RocketSketch.Data
{
    /// <summary>
    /// Reads a RASP engine file (.eng). Lines starting with ';' are comments. Each motor is a header
    /// "name diameter length delays propellant-weight total-weight manufacturer", weights in
    /// kilograms, followed by "time thrust" lines; a file can hold several motors.
    /// </summary>
    public class MotorProviderRASP : MotorProvider
    {
        private List<Motor> motors = new List<Motor>();
        private string filename = string.Empty;

        public bool OpenFile(string filename)
        {
            this.filename = Path.GetFileName(filename);
            // As in the other providers, a failed open leaves the provider empty.
            motors.Clear();

            try
            {
                Motor motor = null;
                List<Point> curve = null;

                foreach (string line in File.ReadAllLines(filename))
                {
                    string[] fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length == 0 || fields[0].StartsWith(";"))
                        continue;

                    // A line of two numbers is a curve point; anything else starts a new motor.
                    if (motor != null && fields.Length == 2)
                    {
                        curve.Add(new Point(ParseNumber(fields[0]), ParseNumber(fields[1])));
                        continue;
                    }

                    if (motor != null)
                        motor.ThrustCurve = curve.ToArray();

                    motor = ParseHeader(fields);
                    curve = new List<Point>();
                    motors.Add(motor);
                }

                if (motor != null)
                    motor.ThrustCurve = curve.ToArray();
            }
            catch (Exception)
            {
                // A file that cannot be read or parsed gives false instead of an exception.
                motors.Clear();
                return false;
            }

            return true;
        }

        private Motor ParseHeader(string[] fields)
        {
            Motor motor = new Motor();
            motor.Name = fields[0];
            motor.Diameter = ParseNumber(fields[1]);
            motor.Length = ParseNumber(fields[2]);
            motor.PropellantWeight = ParseNumber(fields[4]);
            motor.BodyWeight = ParseNumber(fields[5]) - motor.PropellantWeight;
            motor.Producer = fields[6];

            // Delays are dash separated; "P" (plugged) and zero give no delay, and Delays stays
            // unset when none remain.
            List<double> delays = new List<double>();
            foreach (string text in fields[3].Split('-'))
            {
                double delay;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out delay) && delay > 0)
                    delays.Add(delay);
            }

            if (delays.Count > 0)
                motor.Delays = delays.ToArray();

            motor.Provider = this;
            return motor;
        }

        private static double ParseNumber(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the provider's list.
        /// </summary>
        public Motor[] Motors
        {
            get { return motors.ToArray(); }
        }

        /// <summary>
        /// Unlinks every motor from this provider before dropping them.
        /// </summary>
        public void Destroy()
        {
            foreach (Motor m in motors)
                m.Provider = null;

            motors.Clear();
        }

        /// <summary>
        /// The file name without its directory, taken from the last OpenFile call.
        /// </summary>
        public string Name
        {
            get { return filename; }
        }
    }
}
