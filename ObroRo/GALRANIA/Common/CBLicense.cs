/*
 * Holds a fixed table of license tiers, where each tier has a level, a periodic volume maximum, an
 * optional absolute volume maximum and up to two labels. GetLicenses builds every entry with one
 * of four shorter constructors that fill omitted arguments with defaults. All of them chain into
 * the five-argument constructor, which only copies its arguments into readonly fields.
 */
using System.Diagnostics.CodeAnalysis;

namespace GALRANIA.Common
{
    internal class CbLicense
    {
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        internal static CbLicense[] GetLicenses()
        {
            // Overload resolution decides which slot each number fills. Eval's (-1, 100000)
            // matches the (level, int, int) constructor, so PeriodicVolumeMax is -1 and
            // AbsoluteVolumeMax is 100000. A's (60000, "Desktop") matches (level, int, string), so
            // it gets AbsoluteVolumeMax -1 and ExpressLevel1 "Desktop". K's 2000000000 still fits
            // in an int.
            return new[]
                {
                    new CbLicense(CbLicenseLevel.Eval,          -1,                             100000),
                    new CbLicense(CbLicenseLevel.A,             60000,      "Desktop"),
                    new CbLicense(CbLicenseLevel.B,             300000                                                                                              ),
                    new CbLicense(CbLicenseLevel.C,             600000,     "Workgroup"),
                    new CbLicense(CbLicenseLevel.D,             1000000,    2000000,        "Workstation",      "LV"                                                ),
                    new CbLicense(CbLicenseLevel.E,             2000000                                                                                             ),
                    new CbLicense(CbLicenseLevel.F,             5000000,    10000000,       "MV"                                                                ),
                    new CbLicense(CbLicenseLevel.G,             10000000,   "HV"                                                                                        ),
                    new CbLicense(CbLicenseLevel.H,             20000000                                                                                            ),
                    new CbLicense(CbLicenseLevel.I,             60000000,   "SHV"                                                                                       ),
                    new CbLicense(CbLicenseLevel.J,             120000000                                                                                           ),
                    new CbLicense(CbLicenseLevel.K,             2000000000  )
                };
        }

        internal readonly CbLicenseLevel Level;
        /// <summary>
        /// Every entry in the table sets this to a positive value except Eval, whose value is -1.
        /// </summary>
        internal readonly int PeriodicVolumeMax;
        /// <summary>
        /// Holds -1 whenever the entry was built without an explicit absolute maximum.
        /// </summary>
        internal readonly int AbsoluteVolumeMax;

        internal readonly string ExpressLevel1;
        internal readonly string ExpressLevel2;

        /// <summary>
        /// Stores -1 as the absolute maximum and empty strings for both labels.
        /// </summary>
        internal CbLicense(CbLicenseLevel level, int periodicVolumeMax)
            : this(level, periodicVolumeMax, -1, string.Empty, string.Empty)
        {
        }

        internal CbLicense(CbLicenseLevel level, int periodicVolumeMax, int absoluteVolumeMax)
            : this(level, periodicVolumeMax, absoluteVolumeMax, string.Empty, string.Empty)
        {
        }

        internal CbLicense(CbLicenseLevel level, int periodicVolumeMax, int absoluteVolumeMax, string expressLevel1)
            : this(level, periodicVolumeMax, absoluteVolumeMax, expressLevel1, string.Empty)
        {
        }

        /// <summary>
        /// Differs from the four-argument form only in that it leaves out the absolute maximum,
        /// which becomes -1. This lets a label follow the periodic maximum directly.
        /// </summary>
        internal CbLicense(CbLicenseLevel level, int periodicVolumeMax, string expressLevel1)
            : this(level, periodicVolumeMax, -1, expressLevel1, string.Empty)
        {
        }

        /// <summary>
        /// This is the single constructor that assigns fields. It checks nothing, so negative or
        /// zero limits and null labels are stored exactly as passed.
        /// </summary>
        internal CbLicense(CbLicenseLevel level, int periodicVolumeMax, int absoluteVolumeMax, string expressLevel1, string expressLevel2)
        {
            Level = level;
            PeriodicVolumeMax = periodicVolumeMax;
            AbsoluteVolumeMax = absoluteVolumeMax;
            ExpressLevel1 = expressLevel1;
            ExpressLevel2 = expressLevel2;
        }
    }
}
