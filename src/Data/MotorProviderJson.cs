using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace RocketSketch.Data
{
    /// <summary>
    /// One provider per JSON file holding an array of motor objects; Name is the file name without
    /// its directory.
    /// </summary>
    public class MotorProviderJson : MotorProvider 
    {
        List<Motor> motors = new List<Motor>();
        string filename = String.Empty;

        public Motor[] Motors
        {
            // Returns a copy, so callers cannot change the provider's list.
            get { return motors.ToArray(); }
        }

        public string Name
        {
            get { return filename; }
        }

        public void Destroy()
        {
            foreach (var m in motors)
            {
                m.Provider = null;
            }
            motors.Clear();
        }

        public bool OpenFile(string filename)
        {
            this.filename = Path.GetFileName(filename);
            // Clearing first makes reopening replace the motors instead of appending to them.
            motors.Clear();

            try
            {
                using (StreamReader file = File.OpenText(filename))
                {
                    JArray o = (JArray)JToken.ReadFrom(new JsonTextReader(file));
                    for (int i = 0; i < o.Count; i++)
                    {
                        Motor motor = new Motor();
                        motor.Name = o[i]["name"].ToString();
                        motor.Producer = o[i]["producer"].ToString();

                        double weight_all = (double)o[i]["weight_common"];
                        double weight_powder = (double)o[i]["weight_propellant"];
                        // weight_common is the full motor, so 24.0 total with 12.5 propellant gives a
                        // BodyWeight of 11.5.
                        motor.BodyWeight = weight_all - weight_powder;
                        motor.PropellantWeight = weight_powder;
                        motor.Diameter = (double)o[i]["diameter"];
                        motor.Length = (double)o[i]["length"];

                        List<Point> curve = new List<Point>();
                        // Each point is a two-element array [x, y], kept in file order.
                        JArray c = (JArray)o[i]["curve"];
                        for (int j = 0; j < c.Count; j++)
                        {
                            curve.Add(new Point
                            {
                                X = (double)c[j][0],
                                Y = (double)c[j][1]
                            });
                        }

                        motor.ThrustCurve = curve.ToArray();

                        JArray d = (JArray)o[i]["delays"];
                        // A missing or empty "delays" entry gives null, never an empty array.
                        if (d != null && d.Count > 0)
                        {
                            motor.Delays = new double[d.Count];

                            for(int k = 0; k < d.Count; k++)
                                motor.Delays[k] = (double)d[k];
                        }
                        else
                        {
                            motor.Delays = null;
                        }

                        motor.Provider = this;
                        motors.Add(motor);
                    }
                }
            }
            catch (Exception)
            {
                // A malformed or incomplete file, such as an entry without a curve, gives false
                // instead of an exception.
                motors.Clear();
                return false;
            }
            return true;
        }
    }
}
