namespace Cynerix.iM2.Utils.ResistanceCalculation
{
    /// <summary>
    /// Calculator class for resistance values
    /// </summary>
    public class ResistanceCalculator
    {
        #region Fields

        private double _internalResistance;
        private double _burnoutVoltage;
        private bool _burnoutEnabled;

        #endregion

        #region Properties

        public double InternalResistance
        {
            get { return _internalResistance; }
            set { _internalResistance = value; }
        }

        public double BurnoutVoltage
        {
            get { return _burnoutVoltage; }
            set { _burnoutVoltage = value; }
        }

        public bool BurnoutEnabled
        {
            get { return _burnoutEnabled; }
            set { _burnoutEnabled = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns InternalResistance·V/(Vb−V) on the absolute values. For example, 1000, 0.5 and
        /// 2.0 give 1000·0.5/1.5 ≈ 333.3. 0x7FFFFFFF (2147483647) marks an open sensor.
        /// </summary>
        public double CalculateResistance(double voltage)
        {
            //Get the local burn out copy
            double localBurnoutVoltage = BurnoutVoltage;

            //If there is no burnout, return open sensor value
            if (!BurnoutEnabled)
            {
                return 0x7FFFFFFF;
            }
            else       //common calculation process
            {
                //Check sign for different current direction
                //If one is negative and one is positive,
                //Set voltage to zero
                //Since the return resistance has to be zero;
                if ((voltage < 0.0) != (localBurnoutVoltage < 0.0))
                {
                    // Opposite signs give zero resistance. The one exception is a zero burnout
                    // voltage, which reaches the open-sensor return below.
                    voltage = 0.0;
                }

                //Same manipulation due to current direction
                if (voltage < 0.0)
                {
                    voltage = -voltage;
                }

                if (localBurnoutVoltage < 0.0)
                {
                    localBurnoutVoltage = -localBurnoutVoltage;
                }
                //If too high return open sensor value
                if (voltage >= localBurnoutVoltage)
                {
                    // This also catches a zero burnout voltage, so the division below never
                    // divides by zero.
                    return 0x7FFFFFFF;
                }
            }
            return (InternalResistance * voltage / (localBurnoutVoltage - (voltage)));
        }

        #endregion
    }
}
