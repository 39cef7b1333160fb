/*
 * Builds ThermoFunction objects from fixed coefficient tables, one for each public property.
 * Nothing is cached: each getter allocates new forward and inverse ThermoRange arrays and passes
 * them to the ThermoFunction constructor, together with their counts and the shared
 * _underflowThreshold. Every row holds a lower bound, an upper bound, an order and a coefficient
 * array. In every table here the order equals the array length, and each count equals its table's
 * length. Twelve getters pass one inverse table, three also pass a second inverse set, and two
 * pass none; the properties share only the constant, so they can be read in any order.
 */
using Cynerix.iM2.Utils.TempConversion;

namespace Cynerix.iM2.Utils.TempConversion
{
    /// <summary>
    /// Defines all Thermo-Temperature Functions
    /// </summary>
    internal static class ThermoFunctions
    {
        #region Properties

        /// <summary>
        /// Shared by every function built here, so changing it changes the behaviour of all sensor
        /// types at once.
        /// </summary>
        private const double _underflowThreshold = -5000.0;

        /// <summary>
        /// Gets the IPTS-90 thermo function (B type).
        /// </summary>
        public static ThermoFunction IPTS90BThermoFunction
        {
            // Every read builds new range arrays and a new ThermoFunction, so callers that query
            // often should keep the result instead of reading the property again.
            get
            {
                // Must equal the length of the array below. The count is passed separately and is
                // not taken from the array.
                int numberOfRanges = 5;
                // Each entry gives a lower bound, an upper bound, an order and the coefficients.
                // Keep the order equal to the number of coefficients in the entry, e.g. 5 for the
                // first row here. These ranges follow one another without gaps: -3 to -2, -2 to
                // 92, and so on up to 13820.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(   -3,    -2,  5, new double[] { 28.853846, 0, 0, -0.084615385, 0 }),
                    new ThermoRange(   -2,    92, 10, new double[] { 41.753559, 4.1893444, -2.9685799e-1, 2.0732657e-2, -9.2130545e-4, 2.5233326e-5, -4.2482495e-7, 4.2775567e-9, -2.3607643e-11, 5.4888574e-14 }),
                    new ThermoRange(   92,   291,  6, new double[] { 70.41836, 1.1154143, -3.5576457e-3, 1.0970981e-5, -2.1614352e-8, 1.9579715e-11 }),
                    new ThermoRange(  291,  2431,  9, new double[] { 98.423321, 6.99715e-1, -8.4765304e-4, 1.0052644e-6, -8.3345952e-10, 4.5508542e-13, -1.5523037e-16, 2.988675e-20, -2.474286e-24 }),
                    new ThermoRange( 2431, 13820,  9, new double[] { 213.15071, 2.8510504e-1, -5.2742887e-5, 9.9160804e-9, -1.2965303e-12, 1.119587e-16, -6.0625199e-21, 1.8661696e-25, -2.4878585e-30 })
                };

                // The inverse table has its own count and its bounds are on a different scale from
                // the ranges above. 630.615 ends the first inverse range and starts the second.
                int inverseNumberOfRanges = 2;
                // The two rows must keep the shared bound 630.615 written identically, or a gap or
                // overlap opens between them. The second row's leading coefficient, about -3893.8,
                // is far larger in size than any coefficient in the first row.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange(      0, 630.615, 7, new double[] { 0.0, -0.24650818346, 5.9040421171e-3, -1.3257931636e-6, 1.5668291901e-9, -1.694452924e-12, 6.2990347094e-16 }),
                    new ThermoRange(630.615,    1820, 9, new double[] { -3.8938168621e3, 2.857174747e1, -8.4885104785e-2, 1.5785280164e-4, -1.6835344864e-7, 1.1109794013e-10, -4.4515431033e-14, 9.8975640821e-18, -9.3791330289e-22 })
                };

                // The last two arguments are null because this type has no second inverse table.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-90 thermo function (E type).
        /// </summary>
        public static ThermoFunction IPTS90EThermoFunction
        {
            // Builds the E-type tables anew on each read, as the B getter does: two forward rows
            // and two inverse rows, each pair meeting at 0.
            get
            {
                // Two forward rows, -8825 to 0 and 0 to 76373, with orders 9 and 10.
                int numberOfRanges = 2;
                // Both ranges have a zero constant term, so an input of zero gives zero on either
                // side of the shared bound.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(-8825,     0,  9, new double[] { 0.0, 1.6977288e-02, -4.351497e-07, -1.5859697e-10, -9.2502871e-14, -2.6084314e-17, -4.1360199e-21, -3.403403e-25, -1.156489e-29 }),
                    new ThermoRange(    0, 76373, 10, new double[] { 0.0, 1.7057035e-02, -2.3301759e-07, 6.5435585e-12, -7.3562749e-17, -1.7896001e-21, 8.4036165e-26, -1.3735879e-30, 1.0629823e-35, -3.2447087e-41 })
                };

                // Two inverse rows, -270 to 0 and 0 to 1000.
                int inverseNumberOfRanges = 2;
                // Orders 14 and 11 match the 14 and 11 coefficients. Each row begins with 0.0, and
                // the second coefficients, 5.8665508708e+01 and 5.866550871e+01, differ only in
                // rounding.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange( -270,    0, 14, new double[] { 0.0, 5.8665508708e+01, 4.5410977124e-02, -7.7998048686e-04, -2.5800160843e-05, -5.9452583057e-07, -9.3214058667e-09, -1.0287605534e-10, -8.0370123621e-13, -4.3979497391e-15, -1.6414776355e-17, -3.9673619516e-20, -5.5827328721e-23, -3.4657842013e-26 }),
                    new ThermoRange(    0, 1000, 11, new double[] { 0.0, 5.866550871e+01, 4.5032275582e-02, 2.8908407212e-05, -3.3056896652e-07, 6.502440327e-10, -1.9197495504e-13, -1.2536600497e-15, 2.1489217569e-18, -1.4388041782e-21, 3.5960899481e-25 })
                };

                // The arguments go in this order: forward count, threshold, forward table, inverse
                // count, inverse table, then the second inverse pair, which is null here.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-90 thermo function (J type).
        /// </summary>
        public static ThermoFunction IPTS90JThermoFunction
        {
            // Builds the J-type tables: three forward rows and two inverse rows.
            get
            {
                // The three forward rows meet at 0 and 42919 and end at 69553, with orders 9, 8
                // and 6.
                int numberOfRanges = 3;
                // Only the last range has a nonzero constant term. The first two give zero at an
                // input of zero.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(-8095,     0, 9, new double[] { 0.0, 1.9528268e-02, -1.2286185e-06, -1.0752178e-09, -5.9086933e-13, -1.7256713e-16, -2.8131513e-20, -2.396337e-24, -8.3823321e-29 }),
                    new ThermoRange(    0, 42919, 8, new double[] { 0.0, 1.978425e-02, -2.001204e-07, 1.036969e-11, -2.549687e-16, 3.585153e-21, -5.344285e-26, 5.09989e-31 }),
                    new ThermoRange(42919, 69553, 6, new double[] { -3113.5819, 3.0054368e-01, -9.9477323e-06, 1.7027663e-10, -1.4303347e-15, 4.7388608e-21 })
                };

                // The two inverse rows meet at 760. The first starts at -210, above the -270 used
                // by the E, N and T inverse tables.
                int inverseNumberOfRanges = 2;
                // Orders 9 and 6 match the coefficient counts. The second row's coefficients start
                // at 2.9645625681e+05 and alternate in sign all the way through, unlike the first
                // row.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange( -210,  760, 9, new double[] { 0.0, 5.0381187815e+01, 3.047583693e-02, -8.568106572e-05, 1.3228195295e-07, -1.7052958337e-10, 2.0948090697e-13, -1.2538395336e-16, 1.5631725697e-20 }),
                    new ThermoRange(  760, 1200, 6, new double[] { 2.9645625681e+05, -1.4976127786e+03, 3.1787103924e+00, -3.1847686701e-03, 1.5720819004e-06, -3.0691369056e-10 })
                };

                // J has one inverse table, so the second inverse count and table are null.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-90 thermo function (K type).
        /// </summary>
        public static ThermoFunction IPTS90KThermoFunction
        {
            // Builds the K-type tables: three forward rows and two inverse rows.
            get
            {
                // Forward rows run -5891 to 0, 0 to 20644 and 20644 to 57516, all of order 10.
                int numberOfRanges = 3;
                // The first row's leading coefficient is -7.1054274e-15 rather than 0.0, and the
                // second row's is 7.3922773e-02. In the E and T tables, by contrast, every forward
                // row starts with exactly 0.0.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(-5891,     0, 10, new double[] { -7.1054274e-15, 2.5252525e-2, 3.2915328e-19, 1.1747529e-21, 2.1715107e-24, 2.2686289e-27, 1.3812498e-30, 4.8415662e-34, 9.0307954e-38, 6.9227608e-42 }),
                    new ThermoRange(    0, 20644, 10, new double[] { 7.3922773e-02, 2.4900002e-2, 2.2463711e-07, -3.0532436e-10, 9.463396e-14, -1.3706436e-17, 1.0882806e-21, -4.9001366e-26, 1.1783288e-30, -1.1786537e-35 }),
                    new ThermoRange(20644, 57516, 10, new double[] { 7.5751842e+01, 3.8144538e-3, 2.5779566e-06, -1.8447726e-10, 8.2079151e-15, -2.4418495e-19, 4.984759e-24, -6.7409685e-29, 5.4110212e-34, -1.9308434e-39 })
                };

                // Two inverse rows, -50 to 0 and 0 to 150, each of order 11.
                int inverseNumberOfRanges = 2;
                // The first row holds the same coefficients as the first inverse row of
                // IPTS68KThermoFunction.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange( -50,   0, 11, new double[] { 2.2737368e-13, 3.96e+01, 2.1618011e-13, 3.572643e-14, 3.093309e-15, 1.5685986e-16, 4.907876e-18, 9.5905203e-20, 1.1393118e-21, 7.5219954e-24, 2.1155622e-26 }),
                    new ThermoRange(   0, 150, 11, new double[] { 1.5145599e-01, 3.9443809e+01, 2.1190345e-2, 3.180445e-4, -2.0009337e-5, 5.4505122e-7, -8.8679955e-9, 8.7621523e-11, -5.166628e-13, 1.6737445e-15, -2.2917725e-18 })
                };

                // Only one inverse set is passed here. IPTS68KThermoFunction also passes a second
                // set that reaches 1372.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-90 thermo function (N type).
        /// </summary>
        public static ThermoFunction IPTS90NThermoFunction
        {
            // Builds the N-type tables: three forward rows and two inverse rows.
            get
            {
                // The forward rows meet at 0 and 20613 and end at 47513, with orders 10, 8 and 6.
                int numberOfRanges = 3;
                // Only the third row has a nonzero leading coefficient, 1.972485e+01; the first
                // two begin with 0.0.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(-3990,     0, 10, new double[] { 0.0, 3.8436847e-2, 1.1010485e-06, 5.2229312e-09, 7.2060525e-12, 5.8488586e-15, 2.7754916e-18, 7.7075166e-22, 1.1582665e-25, 7.3138868e-30 }),
                    new ThermoRange(    0, 20613,  8, new double[] { 0.0, 3.86896e-2, -1.08267e-06, 4.70205e-11, -2.12169e-18, -1.17272e-19, 5.3928e-24, -7.98156e-29 }),
                    new ThermoRange(20613, 47513,  6, new double[] { 1.972485e+01, 3.300943e-2, -3.915159e-07, 9.855391e-12, -1.274371e-16, 7.767022e-22 })
                };

                // Two inverse rows: -270 to 0 with order 9, and 0 to 1300 with order 11.
                int inverseNumberOfRanges = 2;
                // The second coefficients of the two rows, 2.6159105962e+01 and 2.5929394601e+01,
                // clearly differ. In the E and T inverse tables they nearly or exactly match.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange( -270,    0,  9, new double[] { 0.0, 2.6159105962e+01, 1.0957484228e-02, -9.3841111554e-05, -4.6412039759e-08, -2.6303357716e-09, -2.2653438003e-11, -7.6089300791e-14, -9.3419667835e-17 }),
                    new ThermoRange(    0, 1300, 11, new double[] { 0.0, 2.5929394601e+01, 1.571014188e-02, 4.3825627237e-05, -2.5261169794e-07, 6.4311819339e-10, -1.0063471519e-12, 9.9745338992e-16, -6.0863245607e-19, 2.0849229339e-22, -3.0682196151e-26 })
                };

                // N passes one inverse table and a null second pair.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-90 Pt thermo function (R type).
        /// </summary>
        public static ThermoFunction IPTS90RThermoFunction
        {
            // Builds the R-type tables. Unlike the other IPTS-90 getters, the forward rows here do
            // not all meet end to end.
            get
            {
                // Four forward rows, from -226 to 21103.
                int numberOfRanges = 4;
                // The second row runs to 13228, but the third starts at 11361, so the two overlap
                // from 11361 to 13228. The other rows meet end to end at 1923 and 19739. Keep the
                // rows in this order when editing.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange( -226,  1923, 11, new double[] { 0.0, 1.889138e-01, -9.383529e-05, 1.3068619e-07, -2.270358e-10, 3.5145659e-13, -3.89539e-16, 2.8239471e-19, -1.2607281e-22, 3.1353611e-26, -3.3187769e-30 }),
                    new ThermoRange( 1923, 13228, 10, new double[] { 1.3345845e+01, 1.4726446e-01, -1.8440248e-05, 4.0311297e-09, -6.2494284e-13, 6.468412e-17, -4.4587504e-21, 1.9947101e-25, -5.3134018e-30, 6.4819762e-35 }),
                    new ThermoRange(11361, 19739,  6, new double[] { -8.1995994e+01, 1.553962e-01, -8.3421977e-06, 4.2794335e-10, -1.1915779e-14, 1.4922901e-19 }),
                    new ThermoRange(19739, 21103,  5, new double[] { 3.4061778e+04, -7.0237292e+00, 5.5829038e-04, -1.9523946e-08, 2.5607402e-13 })
                };

                // Three inverse rows cover -50 to 1768.1, with orders 10, 6 and 5.
                int inverseNumberOfRanges = 3;
                // The bounds 1064.18 and 1664.5 are the same as in the S type's inverse table
                // below.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange(    -50, 1064.18, 10, new double[] { 0.0, 5.28961729765, 1.39166589782e-02, -2.38855693017e-05, 3.56916001063e-08, -4.62347666298e-11, 5.00777441034e-14, -3.73105886191e-17, 1.57716482367e-20, -2.81038625251e-24 }),
                    new ThermoRange(1064.18,  1664.5,  6, new double[] { 2951.57925316, -2.52061251332, 1.59564501865e-02, -7.64085947576e-06, 2.05305291024e-09, -2.93359668173e-13 }),
                    new ThermoRange( 1664.5,  1768.1,  5, new double[] { 152232.118209, -268.819888545, 1.71280280471e-01, -3.45895706453e-05, -9.34633971046e-12 })
                };

                // R passes one inverse table and a null second pair.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-90 Pt thermo function (S type).
        /// </summary>
        public static ThermoFunction IPTS90SThermoFunction
        {
            // Builds the S-type tables, with four forward rows and three inverse rows.
            get
            {
                // Four forward rows, from -235 to 18693.
                int numberOfRanges = 4;
                // As in the R table, the second and third rows overlap, here from 10332 to 11950.
                // The other rows meet end to end at 1874 and 17536.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange( -235,  1874, 10, new double[] { 0.0, 1.8494946e-01, -8.0050406e-05, 1.0223743e-07, -1.5224859e-10, 1.8882134e-13, -1.5908594e-16, 8.2302788e-20, -2.3418194e-23, 2.7978626e-27 }),
                    new ThermoRange( 1874, 11950, 10, new double[] { 1.2915072e+01, 1.4662989e-01, -1.5347134e-05, 3.145946e-09, -4.1632578e-13, 3.1879638e-17, -1.2916375e-21, 2.1834751e-26, -1.4473795e-31, 8.2112721e-36 }),
                    new ThermoRange(10332, 17536,  6, new double[] { -8.0878011e+01, 1.6215731e-01, -8.5368695e-06, 4.719687e-10, -1.4416937e-14, 2.0816189e-19 }),
                    new ThermoRange(17536, 18693,  5, new double[] { 5.3338751e+04, -1.2358923e+01, 1.0926576e-03, -4.2656937e-08, 6.2472054e-13 })
                };

                // The three inverse rows share the R type's bounds, but their orders are 9, 5 and
                // 5 instead of 10, 6 and 5. So R rows cannot be copied here without changing both
                // the orders and the coefficients.
                int inverseNumberOfRanges = 3;
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange(    -50, 1064.18, 9, new double[] { 0.0, 5.40313308631, 1.2593428974e-02, -2.32477968689e-05, 3.22028823036e-08, -3.31465196389e-11, 2.55744251786e-14, -1.25068871393e-17, 2.71443176145e-21 }),
                    new ThermoRange(1064.18,  1664.5, 5, new double[] { 1329.00444085, 3.34509311344, 6.54805192818e-03, -1.64856259209e-06, 1.29989605174e-11 }),
                    new ThermoRange( 1664.5,  1768.1, 5, new double[] { 146628.232636, -258.430516752, 1.63693574641e-01, -3.30439046987e-05, -9.43223690612e-12 })
                };

                // S passes one inverse table and a null second pair.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-90 thermo function (T type).
        /// </summary>
        public static ThermoFunction IPTS90TThermoFunction
        {
            // Builds the T-type tables: two forward rows and two inverse rows.
            get
            {
                // The two forward rows meet at 0 and span -5603 to 20872, with orders 8 and 7.
                int numberOfRanges = 2;
                // Both forward rows start with 0.0.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(-5603,     0, 8, new double[] { 0.0, 2.5949192e-02, -2.1316967e-07, 7.9018692e-10, 4.2527777e-13, 1.3304473e-16, 2.0241446e-20, 1.2668171e-24 }),
                    new ThermoRange(    0, 20872, 7, new double[] { 0.0, 2.5928e-02, -7.602961e-07, 4.637791e-11, -2.165394e-15, 6.048144e-20, -7.293422e-25 })
                };

                // Two inverse rows meet at 0 and cover -270 to 400.
                int inverseNumberOfRanges = 2;
                // The order-15 first row is the longest coefficient list in this class. Both rows
                // share their first two coefficients, 0.0 and 3.8748106364e+01, and differ from
                // the third coefficient on.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange(-270,   0, 15, new double[] { 0.0, 3.8748106364e+01, 4.4194434347e-02, 1.1844323105e-04, 2.0032973554e-05, 9.0138019559e-07, 2.2651156593e-08, 3.6071154205e-10, 3.8493939883e-12, 2.8213521925e-14, 1.4251594779e-16, 4.8768662286e-19, 1.079553927e-21, 1.3945027062e-24, 7.9795153927e-28 }),
                    new ThermoRange(   0, 400,  9, new double[] { 0.0, 3.8748106364e+01, 3.329222788e-02, 2.0618243404e-04, -2.1882256846e-06, 1.0996880928e-08, -3.0815758772e-11, 4.547913529e-14, -2.7512901673e-17 })
                };

                // T passes one inverse table and a null second pair.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-68 Pt thermo function (B type).
        /// </summary>
        public static ThermoFunction IPTS68BThermoFunction
        {
            // Builds the IPTS-68 B-type tables: seven forward rows and one inverse row.
            get
            {
                // Seven forward rows; only IPTS68KThermoFunction has more, with nine.
                int numberOfRanges = 7;
                // The bounds meet end to end at 30, 150, 780, 5300, 8960 and 11850 and end at
                // 13800. The orders are 4, 5, 8 and then 5 four times, each matching its
                // coefficient count, so the first row has only four coefficients.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(    0,    30, 4, new double[] { 42.15, 3.2536667, -0.0801, 1.0633333e-3 }),
                    new ThermoRange(   30,   150, 5, new double[] { 55.609471, 1.6231311, -1.0130347e-2, 4.8604312e-5, -9.8630536e-8 }),
                    new ThermoRange(  150,   780, 8, new double[] { 75.472797, 1.0087117, -2.6157953e-3, 6.6041763e-6, -1.1434536e-8, 1.2440942e-11, -7.6300526e-15, 2.0065441e-18 }),
                    new ThermoRange(  780,  5300, 5, new double[] { 189.46288, 3.0966136e-1, -5.810068e-5, 8.2483967e-9, -4.7591774e-13 }),
                    new ThermoRange( 5300,  8960, 5, new double[] { 321.88156, 1.8282378e-1, -1.1561743e-5, 6.4320083e-10, -1.4544375e-14 }),
                    new ThermoRange( 8960, 11850, 5, new double[] { 392.53848, 1.4979551e-1, -5.7276293e-6, 1.8192801e-10, -7.8042686e-16 }),
                    new ThermoRange(11850, 13800, 5, new double[] { 215.998098309, 2.05092669086e-1, -1.219986786e-5, 5.17286387463e-10, -7.267743947e-15 })
                };

                // A single inverse range covers 0 to 900.
                int inverseNumberOfRanges = 1;
                // The third coefficient is written 0.57496551e-2, which is the same double as
                // 5.7496551e-3. The notation does not change the value.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange(    0,   900, 5, new double[] { 0.0, -2.3614224e-1, 0.57496551e-2, -5.6339756e-7, -1.1808558e-10 })
                };

                // One inverse table is passed, with a null second pair.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-68 thermo function (D type).
        /// </summary>
        public static ThermoFunction IPTS68DThermoFunction
        {
            // Builds the IPTS-68 D-type forward table only.
            get
            {
                // Four forward rows, from 0 to 39506, meeting at 5940, 25693 and 34989.
                int numberOfRanges = 4;
                // The orders are 5, 4, 3 and 4, each matching its coefficient count. The last
                // row's leading coefficient is -25647.5.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(    0,  5940, 5, new double[] { 0.760503, 9.84821e-2, -1.21269e-5, 1.68105e-9, -9.659e-14 }),
                    new ThermoRange( 5940, 25693, 4, new double[] { 70.9258, 5.69227e-2, -5.9336e-7, 1.4671e-11 }),
                    new ThermoRange(25693, 34989, 3, new double[] { 465.652, 1.83762e-2, 6.86467e-7 }),
                    new ThermoRange(34989, 39506, 4, new double[] { -25647.5, 2.21188, -6.08321e-5, 5.76119e-10 })
                };

                // A zero count goes with a null inverse table, so this type offers only the
                // forward conversion through this class.
                int inverseNumberOfRanges = 0;

                // Every table argument after the forward ranges is null here.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, null, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-68 Pt thermo function (S type).
        /// </summary>
        public static ThermoFunction IPTS68SThermoFunction
        {
            // Builds the IPTS-68 S-type tables. This is one of the three getters that fill all
            // seven constructor arguments.
            get
            {
                // Six forward rows, all of order 5, from 0 to 18700.
                int numberOfRanges = 6;
                // The bounds meet end to end. The fifth row covers only 17360 to 17550, a width of
                // 190 and the narrowest in this table.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(    0,  3260, 5, new double[] { 0.0, 1.5445376e-1, -1.3349067e-5, 1.3626587e-9, -5.3270847e-14 }),
                    new ThermoRange( 3260, 10165, 5, new double[] { 41.137317, 1.1599785e-1, -1.8642979e-6, 1.2643267e-11, 8.4828836e-16 }),
                    new ThermoRange(10165, 14368, 5, new double[] { -30.938374, 1.410656e-1, -4.9794442e-6, 1.7334256e-10, -1.926216e-15 }),
                    new ThermoRange(14368, 17360, 5, new double[] { 139.2374, 9.3267401e-2, 7.7266682e-8, -6.5458208e-11, 2.320816e-15 }),
                    new ThermoRange(17360, 17550, 5, new double[] { 4513.3695, -1.0046437, 1.0322002e-4, -4.3637046e-9, 6.936161e-14 }),
                    new ThermoRange(17550, 18700, 5, new double[] { 23131.446, -5.4122671, 4.9347196e-4, -1.9681943e-8, 2.9430179e-13 })
                };

                // One inverse row, from -50 to 100.
                int inverseNumberOfRanges = 1;
                // Its leading coefficient, 0.00582789318329, is small but not zero.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange(-50, 100, 5, new double[] { 0.00582789318329, 5.39966102163, 1.24669373534e-2, -2.06215291493e-5, 1.06891643347e-8 })
                };

                // Only the IPTS-68 S, R and K functions supply a second inverse set. It covers -50
                // to 1665, while the first inverse table stops at 100.
                int secondInverseNumberOfRanges = 3;
                // Orders 7, 3 and 4 match the coefficient counts. The bounds 630.74 and 1064.43
                // differ from the 1064.18 and 1664.5 used by the IPTS-90 R and S inverse tables,
                // so rows cannot be moved between these tables unchanged.
                ThermoRange[] secondInverseRanges = new ThermoRange[]
                {
                    new ThermoRange(    -50,  630.74, 7, new double[] { 0.0, 5.3995782346, 1.251977e-2, -2.2448217997e-5, 2.8452164949e-8, -2.2440584544e-11, 8.5054166936e-15 }),
                    new ThermoRange( 630.74, 1064.43, 3, new double[] { -298.24481615, 8.2375528221, 1.6453909942e-3 }),
                    new ThermoRange(1064.43,    1665, 4, new double[] { 1276.6292175, 3.4970908041, 6.3824648666e-3, -1.5722424599e-6 })
                };

                // Each count is passed just before its table. Swapping a count and its table, or
                // the two inverse pairs, would pair counts with the wrong arrays.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, secondInverseNumberOfRanges, secondInverseRanges);
            }
        }

        /// <summary>
        /// Gets the IPTS-68 Pt thermo function (R type).
        /// </summary>
        public static ThermoFunction IPTS68RThermoFunction
        {
            // Builds the IPTS-68 R-type tables, including a second inverse set.
            get
            {
                // Six forward rows of order 5, from 0 to 21100.
                int numberOfRanges = 6;
                // The bounds meet end to end at 3410, 11170, 16040, 19540 and 19760. The fifth row
                // spans only 220.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(    0,  3410, 5, new double[] { 0.0, 1.5239494e-1, -1.3755675e-5, 1.2610922e-9, -4.4281251e-14 }),
                    new ThermoRange( 3410, 11170, 5, new double[] { 45.509556, 1.1284875e-1, -2.8603978e-6, 8.5173702e-11, -1.1440038e-15 }),
                    new ThermoRange(11170, 16040, 5, new double[] { -4.1134459, 1.2738464e-1, -4.3132296e-6, 1.3863582e-10, -1.5283798e-15 }),
                    new ThermoRange(16040, 19540, 5, new double[] { 141.80146, 9.0181346e-2, -7.4068329e-7, -1.4487255e-11, 9.4290495e-16 }),
                    new ThermoRange(19540, 19760, 5, new double[] { 3175.9093, -5.8922431e-1, 5.6190639e-5, -2.1303241e-9, 3.036925e-14 }),
                    new ThermoRange(19760, 21100, 5, new double[] { 12883.437, -2.6747958, 2.2334214e-4, -8.0565866e-9, 1.0882779e-13 })
                };

                // One inverse row from -50 to 100, the same span as the S type's.
                int inverseNumberOfRanges = 1;
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange(-50, 100, 5, new double[] { 0.0114974941129, 5.29023126917, 1.3798061446e-2, -2.11960637437e-5, 1.27013097696e-8 })
                };

                // As for the S type: the second inverse set runs from -50 to 1665, past the first
                // table's upper bound of 100.
                int secondInverseNumberOfRanges = 3;
                // Same bounds as the S type's second set, but the first row has order 8 instead of
                // 7, and the second has order 4 instead of 3. Counts and coefficients must
                // therefore be edited separately for each type.
                ThermoRange[] secondInverseRanges = new ThermoRange[]
                {
                    new ThermoRange(    -50,  630.74, 8, new double[] { 0.0, 5.2891395059, 1.3911109947e-2, -2.400523843e-5, 3.6201410595e-8, -4.4645019036e-11, 3.8497691865e-14, -1.5372641559e-17 }),
                    new ThermoRange( 630.74, 1064.43, 4, new double[] { -264.18007025, 8.0468680747, 2.9892294723e-3, -2.6876058617e-7 }),
                    new ThermoRange(1064.43,    1665, 4, new double[] { 1490.1702702, 2.8639867552, 8.0823631189e-3, -1.9338477638e-6 })
                };

                // Same seven-argument layout as the S getter, with both inverse pairs filled.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, secondInverseNumberOfRanges, secondInverseRanges);
            }
        }

        /// <summary>
        /// Gets the IPTS-68 thermo function (K type).
        /// </summary>
        public static ThermoFunction IPTS68KThermoFunction
        {
            // Builds the IPTS-68 K-type tables, with nine forward rows and two inverse sets.
            get
            {
                // Nine forward rows, the most of any getter in this class.
                int numberOfRanges = 9;
                // Nine ranges of order 5 run from 0 to 57516. The seventh has a zero linear term,
                // which is kept as given.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(    0,  8137, 5, new double[] { -0.067181694, 0.025574193, -5.6393594e-7, 8.535361e-11, -3.7894428e-15 }),
                    new ThermoRange( 8137, 16395, 5, new double[] { -20.846537, 0.029835294, -4.2535913e-7, 1.2646733e-11, -1.3425852e-16 }),
                    new ThermoRange(16395, 24902, 5, new double[] { -3.823598, 0.025708611, -6.3398723e-8, -7.9143464e-13, 3.9459953e-17 }),
                    new ThermoRange(24902, 33277, 5, new double[] { -27.504865, 0.029705553, -3.1673569e-7, 6.3547655e-12, -3.6232279e-17 }),
                    new ThermoRange(33277, 35314, 5, new double[] { 5065.1372, -0.56989436, 2.6148898e-5, -5.126662e-10, 3.7794804e-15 }),
                    new ThermoRange(35314, 41269, 5, new double[] { 11.949176, 0.02547857, -1.5310438e-7, 3.687356e-12, -2.13165e-17 }),
                    new ThermoRange(41269, 43202, 5, new double[] { 342.70932, 0, 5.4789722e-7, -4.2241771e-12, 7.2608018e-18 }),
                    new ThermoRange(43202, 46985, 5, new double[] { 3871.8739, -0.32168033, 1.156858e-5, -1.7243374e-10, 9.7242071e-16 }),
                    new ThermoRange(46985, 57516, 5, new double[] { -4300.9078, 0.36699218, -1.0231688e-5, 1.3482744e-10, -6.5449328e-16 })
                };

                // Two inverse rows meeting at 0.
                int inverseNumberOfRanges = 2;
                // The second row differs from the IPTS-90 K second row from its first coefficient
                // on: 0.10475746 against 1.5145599e-01.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange(-50,   0, 11, new double[] { 2.2737368e-13, 39.6, 2.1618011e-13, 3.572643e-14, 3.093309e-15, 1.5685986e-16, 4.907876e-18, 9.5905203e-20, 1.1393118e-21, 7.5219954e-24, 2.1155622e-26 }),
                    new ThermoRange(  0, 150, 11, new double[] { 0.10475746, 39.466104, 0.022337761, 7.2678417e-5, -8.5157399e-6, 2.6527655e-7, -4.7729207e-9, 5.024019e-11, -3.077806e-13, 1.0186889e-15, -1.4078867e-18 })
                };

                // This set covers -270 to 1372, while the first inverse table stops at 150.
                int secondInverseNumberOfRanges = 2;
                // Orders 10 and 9 match the coefficient counts. The first row begins with
                // 39.475433139 and the second with -18.533063273.
                ThermoRange[] secondInverseRanges = new ThermoRange[]
                {
                    new ThermoRange(-270,    0, 10, new double[] { 39.475433139, 2.7465251138e-2, -1.6565406716e-4, -1.5190912392e-6, -2.4581670924e-8, -2.4757917816e-10, -1.5585276173e-12, -5.9729921255e-16, -1.2688801216e-17, -1.1382797374e-20 }),
                    new ThermoRange(   0, 1372,  9, new double[] { -18.533063273, 38.918344612, 1.6645154356e-2, -7.8702374448e-5, 2.2835785557e-7, -3.5700231258e-10, 2.9932909136e-13, -1.2849848798e-16, 2.2239974336e-20 })
                };

                // The second inverse count of 2 goes with the two-row array above.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, secondInverseNumberOfRanges, secondInverseRanges);
            }
        }

        /// <summary>
        /// Gets the IPTS-48 Pt thermo function (S type).
        /// </summary>
        public static ThermoFunction IPTS48SThermoFunction
        {
            // Builds the IPTS-48 S-type tables: four forward rows and one inverse row.
            get
            {
                // Four forward rows, from 0 to 18695.
                int numberOfRanges = 4;
                // The bounds meet at 3241, 9559 and 14325. Orders 5, 3, 4 and 3 each match the
                // coefficient count.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(    0,  3241, 5, new double[] { 0.758255, 0.17406, -3.68337e-5, 1.0183e-8, -1.14399e-12 }),
                    new ThermoRange( 3241,  9559, 3, new double[] { 47.749, 0.113165, -1.43264e-6 }),
                    new ThermoRange( 9559, 14325, 4, new double[] { -20.8276, 0.137086, -4.23976e-6, 1.10957e-10 }),
                    new ThermoRange(14325, 18695, 3, new double[] { 265.794, 0.0748784, 2.95553e-7 })
                };

                int inverseNumberOfRanges = 1;
                // A single range from -50 to 100 with four coefficients.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange(  -50,   100, 4, new double[] { -0.0927497, 5.46192, 0.0104543, -4.3e-6 })
                };

                // One inverse table is passed, with a null second pair.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-48 Pt thermo function (R type).
        /// </summary>
        public static ThermoFunction IPTS48RThermoFunction
        {
            // Builds the IPTS-48 R-type tables: four forward rows and one inverse row.
            get
            {
                // Four forward rows, from 0 to 21100, the same upper bound as the IPTS-68 R table.
                int numberOfRanges = 4;
                // The bounds meet at 3389, 10458 and 15956, with orders 5, 4, 4 and 3.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange(    0,  3389, 5, new double[] { 0.943386, 0.174385, -3.8683e-5, 1.00817e-8, -1.07371e-12 }),
                    new ThermoRange( 3389, 10458, 4, new double[] { 45.2161, 0.112919, -2.71082e-6, 6.07738e-11 }),
                    new ThermoRange(10458, 15956, 4, new double[] { 31.1903, 0.118243, -3.25052e-6, 7.60214e-11 }),
                    new ThermoRange(15956, 21100, 3, new double[] { 309.967, 0.0646278, 2.27303e-7 })
                };

                int inverseNumberOfRanges = 1;
                // A single range from -50 to 100 with only three coefficients.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange(  -50,   100, 3, new double[] { -0.34284, 5.42258, 0.0106931 })
                };

                // One inverse table is passed, with a null second pair.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-48 thermo function (K type).
        /// </summary>
        public static ThermoFunction IPTS48KThermoFunction
        {
            // Builds the IPTS-48 K-type tables: six forward rows and two inverse rows.
            get
            {
                // Six forward rows, all of order 5, from -500 to 57516. The upper bound matches
                // the IPTS-68 and IPTS-90 K tables.
                int numberOfRanges = 6;
                // The IPTS-68 forward tables all start at 0, but this one starts at -500.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange( -500,     0, 5, new double[] { 8.8817842e-16, 2.7777778e-2, -1.741371e-19, -6.8601418e-22, -8.6532906e-25 }),
                    new ThermoRange(    0,  8130, 5, new double[] { -0.17280758, 2.5998094e-2, -7.9325711e-7, 1.2571711e-10, -6.0156465e-15 }),
                    new ThermoRange( 8130, 12210, 5, new double[] { -57.966505, 4.5031805e-2, -2.7099488e-06, 1.6252909e-10, -3.7695684e-15 }),
                    new ThermoRange(12210, 33300, 5, new double[] { -14.656144, 2.7907031e-2, -2.2656014e-07, 4.4505324e-12, -2.2555928e-17 }),
                    new ThermoRange(33300, 45160, 5, new double[] { -2.3259834E+02, 5.0578316E-2, -1.109753E-06, 1.9718648E-11, -1.212786E-16 }),
                    new ThermoRange(45160, 57516, 5, new double[] { -1.6057513E+03, 1.5536843E-1, -4.0130597E-06, 5.375654E-11, -2.5902703E-16 })
                };

                // Two inverse rows of order 11, meeting at 0.
                int inverseNumberOfRanges = 2;
                // The first row's second coefficient is exactly 36, where the IPTS-68 and IPTS-90
                // K first rows use 39.6.
                ThermoRange[] inverseRanges = new ThermoRange[]
                {
                    new ThermoRange(-50,   0, 11, new double[] { 6.8212103e-13, 36, 1.1016871e-13, 1.7005157e-14, 1.4281873e-15, 7.1602694e-17, 2.2329983e-18, 4.359798e-20, 5.1740957e-22, 3.4095973e-24, 9.5649878e-27 }),
                    new ThermoRange(  0, 150, 11, new double[] { -0.14718136, 39.354302, 6.5808614e-2, -5.951546e-3, 3.0739082e-4, -8.23908e-6, 1.2727145e-7, -1.1802097e-9, 6.491593e-12, -1.9540018e-14, 2.4821396e-17 })
                };

                // Only one inverse set is passed here, so the trailing pair is null, unlike
                // IPTS68KThermoFunction.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, inverseRanges, null, null);
            }
        }

        /// <summary>
        /// Gets the IPTS-48 Pt thermo function (B type).
        /// </summary>
        public static ThermoFunction IPTS48BThermoFunction
        {
            // Builds the IPTS-48 B-type forward table only.
            get
            {
                // Four forward rows ending at 13847, with orders 5, 3, 5 and 5.
                int numberOfRanges = 4;
                // The first range starts below zero, at -200, and reaches 176.
                ThermoRange[] ranges = new ThermoRange[]
                {
                    new ThermoRange( -200,   176, 5, new double[] { 46.1891, 2.16551, -1.97511e-2, 1.14425e-4, -2.50448e-7 }),
                    new ThermoRange(  176,   782, 3, new double[] { 118.108, 0.500742, -1.83122e-4 }),
                    new ThermoRange(  782,  4835, 5, new double[] { 183.235, 3.24337e-1, -6.87126e-5, 1.11909e-8, -7.53457e-13 }),
                    new ThermoRange( 4835, 13847, 5, new double[] { 332.007, 1.75575e-1, -9.85871e-6, 4.67158e-10, -7.97395e-15 })
                };

                // No inverse table for this type, so the count is zero and the table is null.
                int inverseNumberOfRanges = 0;

                // Forward table only, as in IPTS68DThermoFunction: the three inverse-related table
                // arguments are all null.
                return new ThermoFunction(numberOfRanges, _underflowThreshold, ranges, inverseNumberOfRanges, null, null, null);
            }
        }
        #endregion
    }
}
