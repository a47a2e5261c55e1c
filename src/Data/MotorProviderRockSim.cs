/*
 * Loads an engine database XML file into Motor objects for the rest of the program. OpenFile
 * deserializes the whole file with XmlSerializer into the rse classes. It then maps each engine to
 * a Motor, scaling masses by 0.001, copying the thrust points and parsing the delay list. The
 * resulting list is the provider's only data: Motors hands out copies of it, Name reports the file
 * name, and Destroy detaches and drops the motors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.IO;

namespace RocketSketch.Data
{
    public class MotorProviderRockSim : MotorProvider
    {
        /// <summary>
        /// Filled only by OpenFile, and emptied again by a failed OpenFile or by Destroy.
        /// </summary>
        private List<Motor> motors = new List<Motor>();
        private string filename = string.Empty;

        public bool OpenFile(string filename)
        {
            // Only the file name without its directory is kept. It is stored before parsing, so
            // Name reports this file even when loading then fails.
            this.filename = Path.GetFileName(filename);
            motors.Clear();

            XmlSerializer ser = new XmlSerializer(typeof(RocketSketch.Data.rse.Database));
            RocketSketch.Data.rse.Database db = null;

            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();

                using (TextReader textReader = new StreamReader(filename))
                {
                    using (XmlReader xmlReader = XmlReader.Create(textReader, settings))
                    {
                        db = (RocketSketch.Data.rse.Database)ser.Deserialize(xmlReader);
                    }
                }

                foreach (Data.rse.Motor m in db.motors)
                {
                    Motor mr = new Motor();
                    mr.Name = m.code; 
                    mr.Producer = m.manufacturer;
                    // Masses are multiplied by 0.001. For initWt 120 and propWt 62.5 this gives
                    // PropellantWeight 0.0625 and BodyWeight (120 − 62.5) × 0.001 = 0.0575, while
                    // diameter and length are copied unscaled.
                    mr.PropellantWeight = m.prop_weight * 0.001;
                    mr.BodyWeight = (m.start_weight - m.prop_weight) * 0.001;

                    mr.Diameter = m.diameter;
                    mr.Length = m.length;
                    mr.ThrustCurve = new Point[m.points.Length];

                    for (int i = 0; i < m.points.Length; i++)
                    {
                        mr.ThrustCurve[i] = new Point(m.points[i].time, m.points[i].force);
                    }

                    // A delays value of exactly "1000" skips parsing and leaves Delays unset.
                    // Otherwise entries that are zero or negative are dropped, so "0,4,6" yields
                    // [4, 6] and "0" leaves Delays unset.
                    if (m.delays != "1000")
                    {
                        string[] delay_ar = m.delays.Split(',');
                        List<double> vals = new List<double>();
                    
                        foreach (string delay in delay_ar)
                        {
                            // Parsing uses the invariant culture so that "." is always the decimal
                            // separator. A non-numeric entry throws here, and the file is skipped.
                            double d = double.Parse(delay, System.Globalization.CultureInfo.InvariantCulture);
                            if (d > 0) vals.Add(d);
                        }

                        if (vals.Count > 0)
                        {
                            mr.Delays = vals.ToArray();
                        }
                    }
                
                    mr.Provider = this;
                    motors.Add(mr);
                }
            }
            catch (Exception)
            {
                // A file that cannot be read or parsed, or an engine without data or delays,
                // gives false instead of an exception and leaves the provider empty.
                motors.Clear();
                return false;
            }

            return true;
        }

        public Motor[] Motors
        {
            get
            {
                // Builds a new array on each read, so callers cannot add to or remove from the
                // provider's list through it.
                return motors.ToArray();
            }
        }

        public void Destroy()
        {
            foreach (Motor m in this.motors)
                m.Provider = null;

            this.motors.Clear();
        }


        public string Name
        {
            get { return filename; }
        }

    }
}
