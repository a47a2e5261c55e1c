/*
 * Describes the XML layout that XmlSerializer reads an engine database from. An engine-database
 * root holds an engine-list of engine elements. Each engine carries code, maker, delays, size and
 * weight attributes and a data element of eng-data points with t and f attributes.
 */
namespace RocketSketch.Data.rse
{
    public class Point
    {
        [System.Xml.Serialization.XmlAttribute("t")]
        public double time { get; set; }

        [System.Xml.Serialization.XmlAttribute("f")]
        public double force { get; set; }
    }

    public class Motor
    {
        [System.Xml.Serialization.XmlAttribute("code")]
        public string code { get; set; }

        [System.Xml.Serialization.XmlAttribute("mfg")]
        public string manufacturer { get; set; }

        [System.Xml.Serialization.XmlAttribute("delays")]
        public string delays { get; set; }

        [System.Xml.Serialization.XmlAttribute("dia")]
        public double diameter { get; set; }

        [System.Xml.Serialization.XmlAttribute("len")]
        public double length { get; set; }

        /// <summary>
        /// Both weights are kept exactly as read, and the motor provider derives body weight from
        /// their difference.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("initWt")]
        public double start_weight { get; set; }

        [System.Xml.Serialization.XmlAttribute("propWt")]
        public double prop_weight { get; set; }

        [System.Xml.Serialization.XmlArrayItem("eng-data")]
        [System.Xml.Serialization.XmlArray("data")]
        public Point[] points { get; set; }

    }

    [System.Xml.Serialization.XmlRoot("engine-database")]
    public class Database
    {
        [System.Xml.Serialization.XmlArrayItem("engine")]
        [System.Xml.Serialization.XmlArray("engine-list")]
        public Motor[] motors { get; set; }
    }
}
