/*
 * Describes one rocket motor by its dimensions, weights, delay options and a thrust curve, and
 * derives burnout time, peak thrust, average thrust, total impulse and gram weights from those
 * values. Save writes the motor into a Newtonsoft JObject and Load builds a new Motor from one, so
 * a saved object can be loaded back. The average thrust is worked out on its first read and then
 * kept in a field for later reads.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Windows;

namespace RocketSketch.Data
{
    public class Motor
    {
        #region Properties

        public MotorProvider Provider { get; set; }

        public string Name { get; set; }

        public string Producer { get; set; }

        public double BodyWeight { get; set; }

        public double PropellantWeight { get; set; }

        public double Diameter { get; set; }

        public double Length { get; set; }

        /// <summary>
        /// Each point is read with X as time and Y as thrust: BurnoutTime takes the X of the last
        /// point, so points are expected in increasing X order.
        /// </summary>
        public Point[] ThrustCurve { get; set; }

        #endregion

        #region Readonly Properties

        /// <summary>
        /// Null until AverageThrust is first read; after that it holds the computed value.
        /// </summary>
        private double? average_thrust = null;

        /// <summary>
        /// Returns 0 for a null or empty curve; otherwise the X of the final point, not the largest
        /// X.
        /// </summary>
        public double BurnoutTime { get { return ThrustCurve != null && ThrustCurve.Length > 0 ? ThrustCurve.Last().X : 0; } }

        public double MaxThrust { get { return ThrustCurve != null && ThrustCurve.Length > 0 ? ThrustCurve.Select(v => v.Y).Max() : 0; } }

        public double AverageThrust
        {
            get
            {
                if (average_thrust == null)
                {
                    // With fewer than two points there is no interval to integrate, so the average
                    // is 0.
                    if (ThrustCurve == null || ThrustCurve.Length <= 1)
                        average_thrust = 0.0;
                    else
                    {
                        double integral = 0.0;
                        for (int i = 1; i < ThrustCurve.Length; ++i)
                        {
                            var p0 = ThrustCurve[i - 1];
                            var p1 = ThrustCurve[i];
                            // Trapezoid rule: for points (0,0), (1,10), (2,0) the two intervals
                            // add 5 and 5, so the integral is 10.
                            integral += (p1.X - p0.X) * (p1.Y + p0.Y) / 2;
                        }
                        // Dividing by the last X averages over the span from time zero to burnout;
                        // in the example, 10 / 2 gives 5.
                        average_thrust = integral / BurnoutTime;    
                    }
                }

                return average_thrust.Value;
            }
        }

        /// <summary>
        /// Equals the curve's integral when BurnoutTime is non-zero; in the example, 5 * 2 gives
        /// 10.
        /// </summary>
        public double Impulse { get { return AverageThrust * BurnoutTime; } }

        public double FullWeight { get { return BodyWeight + PropellantWeight; } }

        /// <summary>
        /// The three gram properties scale the stored weights by 1000.
        /// </summary>
        public double BodyWeightGramms { get { return BodyWeight * 1000.0; } }

        public double PropellantWeightGramms { get { return PropellantWeight * 1000.0; } }

        public double FullWeightGramms { get { return FullWeight * 1000.0; } }

        public int NumDelays
        {
            get { return Delays == null ? 0 : Delays.Length; }
        }

        public double[] Delays { get; set; }

        #endregion

        #region Serialization

        /// <summary>
        /// The scalar fields are always written, while delays and curve are written only when
        /// non-empty, so Load leaves them null for such a motor.
        /// </summary>
        public JObject Save()
        {
            JObject json = new JObject();

            json["name"] = Name;
            json["producer"] = Producer;
            json["body_weight"] = BodyWeight;
            json["propellant_weight"] = PropellantWeight;
            json["diameter"] = Diameter;
            json["length"] = Length;
            
            if (Delays != null && Delays.Length > 0)
            {
                var delays = new JArray();
                foreach (var delay in Delays)
                {
                    delays.Add(delay);
                }
                json["delays"] = delays;
            }

            if (ThrustCurve != null && ThrustCurve.Length > 0)
            {
                var curve = new JArray();
                foreach (var p in ThrustCurve)
                {
                    // Each curve point is stored as a two-element array [x, y], which Load reads
                    // back by index 0 and 1.
                    var v = new JArray();
                    v.Add(p.X);
                    v.Add(p.Y);
                    curve.Add(v);
                }
                json["curve"] = curve;
            }

            return json;
        }

        /// <summary>
        /// A missing key gives null here, so absent numeric fields load as 0 instead of failing.
        /// </summary>
        private static double AsDouble(JToken token)
        {
            return token == null ? 0 : (double)token;
        }

        public static Motor Load(JObject json)
        {
            Motor result = new Motor();

            // Name and producer have no default: if either key is absent, json[...] is null and
            // ToString throws.
            result.Name = json["name"].ToString();
            result.Producer = json["producer"].ToString();
            result.BodyWeight = AsDouble(json["body_weight"]);
            result.PropellantWeight = AsDouble(json["propellant_weight"]);
            result.Diameter = AsDouble(json["diameter"]);
            result.Length = AsDouble(json["length"]);
            
            // The value must be a JSON array or the cast throws; an absent key leaves Delays null.
            JArray delays = (JArray)json["delays"];
            if (delays != null)
            {
                result.Delays = new double[delays.Count];
                for (int i = 0; i < delays.Count; ++i)
                    result.Delays[i] = AsDouble(delays[i]);
            }

            JArray curves = (JArray)json["curve"];
            if (curves != null)
            {
                result.ThrustCurve = new System.Windows.Point[curves.Count];
                // Unlike AsDouble, these casts give no default, so every curve entry must hold two
                // numeric elements.
                for (int i = 0; i < curves.Count; ++i)
                    result.ThrustCurve[i] = new System.Windows.Point
                    {
                        X = (double)curves[i][0],
                        Y = (double)curves[i][1]
                    };
            }
            
            return result;
        }

        #endregion
    }
}
