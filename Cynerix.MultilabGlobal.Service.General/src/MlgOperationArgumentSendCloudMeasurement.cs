using Cynerix.MultilabGlobal.Service.General.Argument;

/// <summary>
/// Defines the <see cref="MlgOperationArgumentSendCloudMeasurement" /> .
/// </summary>
public class MlgOperationArgumentSendCloudMeasurement : MlgOperationArgumentBase
{
    /// <summary>
    /// Gets or sets the measurement id.
    /// </summary>
    /// <value>The measurement id.</value>
    public int MeasurementId { get; set; }

    /// <summary>
    /// A public parameterless constructor lets the argument be created and filled property by
    /// property, as serializers expect.
    /// </summary>
    public MlgOperationArgumentSendCloudMeasurement() { }

}
