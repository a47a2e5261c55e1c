/*
 * Returns the shared MeasurementSystem through an instance method for binding code.
 */
namespace RocketSketch.ViewModel
{
    public class MeasurementSystemGetter
    {
        public MeasurementSystem GetSystem()
        {
            return MeasurementSystem.Instance;
        }
    }
}
