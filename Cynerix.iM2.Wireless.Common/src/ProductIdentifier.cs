namespace Cynerix.iM2.Wireless.Common
{
    ///<summary>
    /// Enumeration of valid Product IDs.
    ///</summary>
    public enum ProductIdentifier : byte
    {
        /// <summary>Product ID of a heat monitoring module.</summary>
        GreyModule = 1,
        /// <summary>Product ID of a cast module.</summary>
        CastModule = 2,
        /// <summary>Product ID of a lance monitoring module.</summary>
        OrangeModule = 3,
        /// <summary>Product ID of a converter monitoring module.</summary>
        RedModule = 4,
        /// <summary>Product ID of a ppf monitoring module.</summary>
        BlueModule = 5,
        /// <summary>Product ID of a ensonic monitoring module.</summary>
        EnSonicModule = 7,
        /// <summary>Product ID of a superheat LT module.</summary>
        SuperheatLt = 9,
        /// <summary>Product ID of a scoreboard module.</summary>
        ScoreboardModule = 50,
        /// <summary>Product ID of a wireless steel module.</summary>
        WirelessSteelModule = 0xFF,
        /// <summary>Product ID of a module currently being updated</summary>
        Unknown = 0xFE
    }
}
