/*
 * Reads a JSON file holding an array of motor entries into Motor objects, each with weights, size,
 * thrust curve and optional delays, and serves them through Motors and Name. OpenFile clears any
 * earlier motors, builds one Motor per entry and points its Provider back at this instance. If
 * reading fails at any point, it empties the list and returns false. Destroy removes that back
 * reference from every motor and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace RocketSketch.Data
{
    public class MotorProviderJson : MotorProvider 
    {
        List<Motor> motors = new List<Motor>();
        string filename = String.Empty;

        public Motor[] Motors
        {
            // ToArray returns a new array on each call, so callers cannot change the internal list
            // through it.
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
            // Only the file name is kept, without its directory, and it is set before parsing, so
            // Name changes even when the load fails.
            this.filename = Path.GetFileName(filename);
            motors.Clear();

            try
            {
                using (StreamReader file = File.OpenText(filename))
                {
                    // The root must be a JSON array, or the cast throws and the catch turns that
                    // into a false result.
                    JArray json_motors = (JArray)JToken.ReadFrom(new JsonTextReader(file));
                    for (int i = 0; i < json_motors.Count; i++)
                    {
                        Motor motor = new Motor();
                        motor.Name = json_motors[i]["name"].ToString();
                        motor.Producer = json_motors[i]["producer"].ToString();

                        double weight_all = (double)json_motors[i]["weight_common"];
                        double weight_powder = (double)json_motors[i]["weight_propellant"];
                        // The file gives the total weight, and the body weight is derived from it,
                        // for example weight_common 50 and weight_propellant 20 give BodyWeight
                        // 30.
                        motor.BodyWeight = weight_all - weight_powder;
                        motor.PropellantWeight = weight_powder;
                        motor.Diameter = (double)json_motors[i]["diameter"];
                        motor.Length = (double)json_motors[i]["length"];

                        List<Point> curve = new List<Point>();
                        JArray json_curve = (JArray)json_motors[i]["curve"];
                        for (int j = 0; j < json_curve.Count; j++)
                        {
                            // Each curve point is a two-element array, with index 0 read as X and
                            // index 1 as Y.
                            curve.Add(new Point
                            {
                                X = (double)json_curve[j][0],
                                Y = (double)json_curve[j][1]
                            });
                        }

                        motor.ThrustCurve = curve.ToArray();

                        JArray json_delays = (JArray)json_motors[i]["delays"];
                        // A missing "delays" key and an empty array both give null Delays.
                        if (json_delays != null && json_delays.Count > 0)
                        {
                            motor.Delays = new double[json_delays.Count];

                            for(int k = 0; k < json_delays.Count; k++)
                                motor.Delays[k] = (double)json_delays[k];
                        }
                        else
                        {
                            motor.Delays = null;
                        }

                        // This back reference is what Destroy later clears.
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
