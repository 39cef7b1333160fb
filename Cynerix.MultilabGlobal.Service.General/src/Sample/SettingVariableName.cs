namespace Cynerix.MultilabGlobal.Service.General.Sample
{
  /// <summary>
  /// Each value is the zero-based index into the CELOX constants. The summaries count from one:
  /// "position 5" is BurnoutVoltage, which is 4.
  /// </summary>
  public enum SettingVariableName
  {
    /// <summary>
    /// CELOXConstants.Index.FIRST
    /// </summary>
    TempTable = 0,

    /// <summary>
    /// CELOXConstants.Index.SECOND
    /// </summary>
    Gain = 1,

    /// <summary>
    /// CELOXConstants.Index.THIRD
    /// </summary>
    SampleRate = 2,

    /// <summary>
    /// CELOXConstants.Index.FOURTH
    /// </summary>
    BurnoutEnabled = 3,

    /// <summary>
    /// CELOXConstants index position 5
    /// </summary>    
    BurnoutVoltage = 4,

    /// <summary>
    /// CELOXConstants index position 6
    /// </summary>
    DDLEnabled = 5,

    /// <summary>
    /// CELOXConstants index position 7
    /// </summary>
    BurnoutVoltageSinged = 6,

    /// <summary>
    /// CELOXConstants index position 8 
    /// </summary>
    IsTier123 = 7,
    ChEnableChangeSet = 8,
    ChEnableSet = 9,
    BathLevelStatus = 10
  }
}
