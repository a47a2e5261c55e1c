// Stand-in for DynamicDataDisplay's data sources, written from RocketSketch's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public interface IPointDataSource
    {
        IEnumerable<Point> GetPoints();
    }

    /// <summary>
    /// Turns each item of a sequence into a point.
    /// </summary>
    public class EnumerableDataSource<T> : IPointDataSource
    {
        private readonly IEnumerable<T> data;
        private readonly Func<T, Point> mapping;

        public EnumerableDataSource(IEnumerable<T> data, Func<T, Point> mapping)
        {
            this.data = data;
            this.mapping = mapping;
        }

        public IEnumerable<Point> GetPoints()
        {
            return data.Select(mapping);
        }
    }

    /// <summary>
    /// Takes X from one source and Y from the other, pairing them in order.
    /// </summary>
    internal class CompositeDataSource : IPointDataSource
    {
        private readonly IPointDataSource xs;
        private readonly IPointDataSource ys;

        public CompositeDataSource(IPointDataSource xs, IPointDataSource ys)
        {
            this.xs = xs;
            this.ys = ys;
        }

        public IEnumerable<Point> GetPoints()
        {
            return xs.GetPoints().Zip(ys.GetPoints(), (x, y) => new Point(x.X, y.Y));
        }
    }

    public static class DataSourceExtensions
    {
        public static EnumerableDataSource<double> AsXDataSource(this IEnumerable<double> xs)
        {
            return new EnumerableDataSource<double>(xs, x => new Point(x, 0));
        }

        public static EnumerableDataSource<double> AsYDataSource(this IEnumerable<double> ys)
        {
            return new EnumerableDataSource<double>(ys, y => new Point(0, y));
        }

        public static IPointDataSource Join(this IPointDataSource xs, IPointDataSource ys)
        {
            return new CompositeDataSource(xs, ys);
        }

        public static EnumerableDataSource<Point> AsDataSource(this IEnumerable<Point> points)
        {
            return new EnumerableDataSource<Point>(points, p => p);
        }
    }
}
