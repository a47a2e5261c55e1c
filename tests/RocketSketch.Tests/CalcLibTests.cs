/*
 * Checks the native flight simulation through CalculatorViewModel's imports. The simulation keeps
 * its inputs between calls, so every test starts with SetValues, whose lcl_Clear drops whatever an
 * earlier test left. The tests pin down thrust interpolation, burn end, staging delay and mass
 * loss, a drag-free closed form, a rocket too heavy to lift, and the failing inputs.
 */
using System;
using System.Linq;
using Xunit;
using Calc = RocketSketch.ViewModel.CalculatorViewModel;

namespace RocketSketch.Tests
{
    /// <summary>
    /// Drives the native simulation through CalculatorViewModel's own imports, in the order
    /// LclCopyParameters and LclCalculate call them.
    /// </summary>
    public class CalcLibTests
    {
        /// <summary>
        /// Returned holds lcl_Calculate's code, which is 0 on success here; the six arrays are
        /// parallel, one entry per time sample.
        /// </summary>
        private class Flight
        {
            public int Returned;
            public double[] Time, Height, Speed, Acceleration, Thrust, Force;
        }

        /// <summary>
        /// Value 3 is the time step: the closed-form test passes its dt here, and zero makes the
        /// calculation fail.
        /// </summary>
        private static void SetValues(double cw, double rampForce, double resolution = 0.01)
        {
            Calc.lcl_Clear();
            Calc.lcl_SetValue(0, cw);
            Calc.lcl_SetValue(1, 1.225);
            Calc.lcl_SetValue(2, 9.81);
            Calc.lcl_SetValue(3, resolution);
            Calc.lcl_SetValue(4, 1);
            Calc.lcl_SetValue(5, rampForce);
        }

        private static void AddMotor(int stage, double bodyWeight, double propellantWeight, double[] times, double[] thrust)
        {
            Calc.lcl_AddMotorData(stage, 1, bodyWeight, propellantWeight, times.Length, thrust, times);
        }

        /// <summary>
        /// Results are read only after lcl_Calculate and sized by lcl_NumResultValues; with no
        /// samples the getters are not called.
        /// </summary>
        private static Flight Calculate()
        {
            var flight = new Flight { Returned = Calc.lcl_Calculate() };
            int n = Calc.lcl_NumResultValues();
            flight.Time = new double[n];
            flight.Height = new double[n];
            flight.Speed = new double[n];
            flight.Acceleration = new double[n];
            flight.Thrust = new double[n];
            flight.Force = new double[n];
            if (n > 0)
            {
                Calc.lcl_GetTimeValues(flight.Time);
                Calc.lcl_GetHightValues(flight.Height);
                Calc.lcl_GetSpeedValues(flight.Speed);
                Calc.lcl_GetAccelerationValues(flight.Acceleration);
                Calc.lcl_GetThrustValues(flight.Thrust);
                Calc.lcl_GetForceValues(flight.Force);
            }
            return flight;
        }

        private static int At(Flight flight, double time)
        {
            // Sample times are sums of steps, so 0.1 is rarely hit exactly; the tolerance still
            // finds it, and a missing time gives -1.
            return Array.FindIndex(flight.Time, t => Math.Abs(t - time) < 1e-9);
        }

        [Fact]
        public void OneStageRisesPeaksAndLandsFollowingTheThrustCurve()
        {
            SetValues(0.5, 0);
            Calc.lcl_SetStageData(0, 100, 0, 40, 0);
            AddMotor(0, 0.0133, 0.0108, new[] { 0.2, 1.0, 1.8 }, new[] { 14.0, 5.0, 0.0 });

            Flight flight = Calculate();

            Assert.Equal(0, flight.Returned);
            Assert.Equal(0.0, Calc.lcl_StartBurnTime(0));
            Assert.Equal(1.8, Calc.lcl_EndBurnTime(0), 9);
            // Thrust ramps from zero at ignition: 14 × 0.1 / 0.2 = 7, and at 0.6, halfway from 0.2
            // to 1.0, it is 14 + (5 − 14) / 2 = 9.5.
            Assert.Equal(7.0, flight.Thrust[At(flight, 0.1)], 6);
            Assert.Equal(9.5, flight.Thrust[At(flight, 0.6)], 6);
            Assert.Equal(0.0, flight.Thrust[At(flight, 2.0)]);
            int apogee = Array.IndexOf(flight.Height, flight.Height.Max());
            Assert.True(flight.Height[apogee] > 10);
            Assert.True(flight.Speed[apogee - 1] > 0 && flight.Speed[apogee + 1] < 0);
            Assert.Equal(0.0, flight.Height.Last());
            Assert.True(flight.Time.Last() > flight.Time[apogee]);
        }

        [Fact]
        public void ConstantThrustWithoutDragMatchesTheClosedForm()
        {
            // Stage weights are in grams and motor weights in kilograms, so 150 g plus 0.05 kg
            // gives 0.2 kg. With no propellant the mass stays fixed, and cw 0 removes drag.
            const double thrust = 10, burn = 1, mass = 0.2, dt = 0.001;
            SetValues(0, 0, dt);
            Calc.lcl_SetStageData(0, 150, 0, 40, 0);
            AddMotor(0, 0.05, 0, new[] { 0.0, burn }, new[] { thrust, thrust });

            Flight flight = Calculate();

            double acceleration = thrust / mass - 9.81;
            double burnoutHeight = acceleration * burn * burn / 2;
            double burnoutSpeed = acceleration * burn;
            double apogee = burnoutHeight + burnoutSpeed * burnoutSpeed / (2 * 9.81);
            // a = 10 / 0.2 − 9.81 = 40.19, so burnout comes at 20.095 m and 40.19 m/s, and the
            // apogee at about 102.42 m; the band, about ±0.21 m, allows for the finite step.
            double stepError = (burnoutSpeed + thrust / mass * dt) * dt * (thrust / mass) / 9.81;
            Assert.Equal(burnoutHeight, flight.Height[At(flight, burn)], 6);
            Assert.InRange(flight.Height.Max(), apogee - stepError, apogee + stepError);
        }

        [Fact]
        public void SecondStageIgnitesAfterItsDelayAndTheFirstIsDropped()
        {
            SetValues(0.5, 0);
            Calc.lcl_SetStageData(0, 100, 0, 40, 0);
            AddMotor(0, 0.02, 0, new[] { 0.1, 1.0 }, new[] { 20.0, 20.0 });
            Calc.lcl_SetStageData(1, 50, 0, 30, 0.5);
            AddMotor(1, 0.01, 0, new[] { 0.1, 1.0 }, new[] { 5.0, 5.0 });

            Flight flight = Calculate();

            // Stage 1 ignites 0.5 s (its last stage value) after stage 0 burns out at 1.0 s. Just
            // after that, its ramp gives 5 × 0.05 / 0.1 = 2.5.
            Assert.Equal(1.5, Calc.lcl_StartBurnTime(1), 9);
            Assert.Equal(2.5, Calc.lcl_EndBurnTime(1), 9);
            Assert.Equal(0.0, flight.Thrust[At(flight, 1.2)]);
            Assert.Equal(0.0, flight.Thrust[At(flight, 1.5)]);
            Assert.Equal(2.5, flight.Thrust[At(flight, 1.55)], 6);
            // The mass is the net force over the acceleration.
            int before = At(flight, 1.45), after = At(flight, 1.55);
            // Before staging the mass is 0.1 + 0.05 + 0.02 + 0.01 = 0.18 kg; after it, only stage
            // 1 and its motor remain: 0.05 + 0.01 = 0.06 kg.
            Assert.Equal(0.18, flight.Force[before] / flight.Acceleration[before], 6);
            Assert.Equal(0.06, flight.Force[after] / flight.Acceleration[after], 6);
        }

        [Fact]
        public void RocketHeavierThanItsThrustStaysOnTheGround()
        {
            SetValues(0.5, 0);
            Calc.lcl_SetStageData(0, 1000, 0, 40, 0);
            AddMotor(0, 0.02, 0.01, new[] { 0.1, 1.0 }, new[] { 5.0, 5.0 });

            Flight flight = Calculate();

            // At 1.03 kg the rocket weighs about 10.1 N, more than its 5 N of thrust, yet the run
            // still succeeds.
            Assert.Equal(0, flight.Returned);
            Assert.Equal(101, flight.Time.Length);
            Assert.All(flight.Height, h => Assert.Equal(0.0, h));
            Assert.All(flight.Speed, v => Assert.Equal(0.0, v));
        }

        [Fact]
        public void NoResolutionOrNoStageGivesNoSamples()
        {
            SetValues(0.5, 0, 0);
            Calc.lcl_SetStageData(0, 100, 0, 40, 0);
            Assert.NotEqual(0, Calc.lcl_Calculate());
            Assert.Equal(0, Calc.lcl_NumResultValues());

            // SetValues clears the stage set above, so this calculation has no stage at all.
            SetValues(0.5, 0);
            Assert.NotEqual(0, Calc.lcl_Calculate());
            Assert.Equal(0, Calc.lcl_NumResultValues());
        }
    }
}
