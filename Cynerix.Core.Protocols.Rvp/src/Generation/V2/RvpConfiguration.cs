using System;

using System.Collections;
using System.Linq;

using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Validation.V2;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2 {
  /// <summary>
  /// Represents the complete RVP configuration of an instrument.
  /// </summary>
  public class RvpConfiguration : IRvpConfiguration, IEquatable<RvpConfiguration> {
    private Boolean _isSealed;
    private Place[] _places;

    /// <summary>
    /// Gets the RVP version.
    /// </summary>
    public static RvpVersion Version {
      get { return RvpVersion.Version2; }
    }

    /// <summary>
    /// Gets the RVP version.
    /// </summary>
    public RvpVersion RvpVersion {
      get { return Version; }
    }

    /// <summary>
    /// Gets or sets the value that represents the places.
    /// </summary>
    public Place[] Places {
      get { return this._places; }
      set {
        this.ThrowIfSealed();
        this._places = value;
      }
    }

    /// <summary>
    /// Throws for a null or empty Places array before any place is checked. Places are validated in
    /// array order, and the first failing place stops the loop, so later places are not checked.
    /// </summary>
    internal void Validate( IDataValidator validationEngine ) {
      if( this.Places == null ) {
        throw new ArgumentNullException( "Places", "The places cannot be NULL." );
      }

      if( !this.Places.Any() ) {
        throw new ArgumentException( "The places cannot be empty.", "Places" );
      }

      foreach( var place in this.Places ) {
        place.Validate( validationEngine );
      }
    }

    /// <summary>
    /// Expects Places to be non-null and free of null entries, as Validate ensures. The
    /// configuration's own flag is set first, so if a place throws here, this level stays sealed
    /// while later places stay open.
    /// </summary>
    internal void Seal() {
      this._isSealed = true;

      // Sealing cascades to each place, which seals its chart and display in turn. Channels and
      // the other arrays are not sealed, so their elements can still be replaced in place.
      foreach( var place in this.Places ) {
        place.Seal();
      }
    }

    /// <summary>
    /// Mirrors Seal in the same order, so it needs the same non-null Places.
    /// </summary>
    internal void Release() {
      this._isSealed = false;

      foreach( var place in this.Places ) {
        place.Release();
      }
    }

    private void ThrowIfSealed() {
      if( this._isSealed ) {
        throw new InvalidOperationException( "The configuration cannot be changed anymore because it is already in use." );
      }
    }

    /// <summary>
    /// Returns a value indicating whether the specified object is equal to the current instance using value semantics.
    /// </summary>
    /// <returns>
    /// True if the object is considered equal, False otherwise.
    /// </returns>
    /// <param name="other">
    /// The object to compare with the current instance.
    /// </param>
    public Boolean Equals( RvpConfiguration other ) {
      // "is null" is used instead of "==" because the overloaded operator calls back into Equals
      // through Object.Equals and would recurse.
      if( other is null ) {
        return false;
      }

      if( Object.ReferenceEquals( this, other ) ) {
        return true;
      }

      // Compares the place arrays element by element with Place.Equals, so order matters. Two null
      // arrays are equal, but a null array and an empty array are not.
      return StructuralComparisons.StructuralEqualityComparer.Equals( this.Places, other.Places );
    }

    /// <summary>
    /// Returns a value indicating whether the specified object is equal to the current instance using value semantics.
    /// </summary>
    /// <returns>
    /// True if the object is considered equal, False otherwise.
    /// </returns>
    /// <param name="obj">
    /// The object to compare with the current instance.
    /// </param>
    public override Boolean Equals( Object obj ) {
      if( obj is null ) {
        return false;
      }

      if( Object.ReferenceEquals( this, obj ) ) {
        return true;
      }

      // An exact type match is required, so an instance of a derived type never equals a base
      // instance, even with identical places.
      if( obj.GetType() != this.GetType() ) {
        return false;
      }

      return this.Equals( (RvpConfiguration)obj );
    }

    /// <summary>
    /// Gets the value that represents the hash-code value of the current instance.
    /// </summary>
    /// <returns>
    ///   <see cref="Int32"/> that represents the has-code value of the current instance.
    /// </returns>
    public override Int32 GetHashCode() {
      unchecked {
        return ( this.Places != null ? StructuralComparisons.StructuralEqualityComparer.GetHashCode( this.Places ) : 0 ) * 397;
      }
    }

    /// <summary>
    /// Compares the specified left operand with the specified right operand for equality.
    /// </summary>
    /// <returns>
    /// True if both instances are equal; False otherwise.
    /// </returns>
    /// <param name="left">
    /// The left operand.
    /// </param>
    /// <param name="right">
    /// The right operand.
    /// </param>
    public static Boolean operator ==( RvpConfiguration left, RvpConfiguration right ) {
      // Object.Equals treats two nulls as equal and one null as unequal. Otherwise it calls the
      // virtual Equals(Object).
      return Object.Equals( left, right );
    }

    /// <summary>
    /// Compares the specified left operand with the specified right operand for inequality.
    /// </summary>
    /// <returns>
    /// True if both instances are not equal; False otherwise.
    /// </returns>
    /// <param name="left">
    /// The left operand.
    /// </param>
    /// <param name="right">
    /// The right operand.
    /// </param>
    public static Boolean operator !=( RvpConfiguration left, RvpConfiguration right ) {
      return !Object.Equals( left, right );
    }

    /// <summary>
    /// Represents the RVP configuration of a single place.
    /// </summary>
    public class Place : IEquatable<Place> {
      private Boolean _isSealed;
      private PlaceConfiguration _information;
      private ChannelConfiguration[] _channels;
      private ChartConfiguration _chartConfiguration;
      private DisplayConfiguration _displayConfiguration;
      private TimeSpan _defaultSampleInterval;
      private SignalizationType[] _availableSignalizationTypes;
      private TimeSpan _pingInterval;

      /// <summary>
      /// Initializes a new instance of the type <see cref="Place"/>.
      /// </summary>
      public Place() {
        // Defaults are 100 ms per sample, all three lamps and a 2 s ping. They go through the
        // setters, which cannot throw yet because a new instance is not sealed.
        this.DefaultSampleInterval = TimeSpan.FromMilliseconds( 100 );
        this.AvailableSignalizationTypes = new[] { SignalizationType.GreenLamp, SignalizationType.YellowLamp, SignalizationType.RedLamp };
        this.PingInterval = TimeSpan.FromSeconds( 2.0 );
      }

      /// <summary>
      /// Gets or sets the value that represents information about the place.
      /// </summary>
      public PlaceConfiguration Information {
        get { return this._information; }
        set {
          this.ThrowIfSealed();
          this._information = value;
        }
      }

      /// <summary>
      /// Gets or sets the value that represents the ping interval.
      /// </summary>
      public TimeSpan PingInterval {
        get { return this._pingInterval; }
        set {
          this.ThrowIfSealed();
          this._pingInterval = value;
        }
      }

      /// <summary>
      /// Gets or sets the value that represents the default sample interval.
      /// </summary>
      public TimeSpan DefaultSampleInterval {
        get { return this._defaultSampleInterval; }
        set {
          this.ThrowIfSealed();
          this._defaultSampleInterval = value;
        }
      }

      /// <summary>
      /// Writes the field without the seal check. It is the only way to change the interval of a
      /// sealed place.
      /// </summary>
      internal void InjectSampleInterval( TimeSpan sampleInterval ) {
        this._defaultSampleInterval = sampleInterval;
      }

      /// <summary>
      /// Gets or sets the value that represents the channels.
      /// </summary>
      public ChannelConfiguration[] Channels {
        get { return this._channels; }
        set {
          this.ThrowIfSealed();
          this._channels = value;
        }
      }

      /// <summary>
      /// Bypasses the seal check, like the other Inject methods of this class.
      /// </summary>
      internal void InjectChannels( ChannelConfiguration[] channels ) {
        this._channels = channels;
      }

      /// <summary>
      /// Gets or sets the chart configuration.
      /// </summary>
      public ChartConfiguration ChartConfiguration {
        get { return this._chartConfiguration; }
        set {
          this.ThrowIfSealed();
          this._chartConfiguration = value;
        }
      }

      /// <summary>
      /// Gets or sets the display configurations.
      /// </summary>
      public DisplayConfiguration DisplayConfiguration {
        get { return this._displayConfiguration; }
        set {
          this.ThrowIfSealed();
          this._displayConfiguration = value;
        }
      }

      /// <summary>
      /// Gets or sets all available signalization types.
      /// When not set then <see cref="SignalizationType.GreenLamp"/>, <see cref="SignalizationType.YellowLamp"/> and <see cref="SignalizationType.RedLamp"/> are assumed.
      /// </summary>
      public SignalizationType[] AvailableSignalizationTypes {
        get { return this._availableSignalizationTypes; }
        set {
          this.ThrowIfSealed();
          this._availableSignalizationTypes = value;
        }
      }

      /// <summary>
      /// Bypasses the seal check. A null value passed here is replaced by an empty array at the
      /// next Validate.
      /// </summary>
      internal void InjectNewAvailableSignalizationTypes( SignalizationType[] availableSignalizationTypes ) {
        this._availableSignalizationTypes = availableSignalizationTypes;
      }

      internal void InjectDisplayConfiguration( DisplayConfiguration displayConfiguration ) {
        this._displayConfiguration = displayConfiguration;
      }

      /// <summary>
      /// Information is the only required part. A null Channels, ChartConfiguration or
      /// DisplayConfiguration is skipped, but an empty Channels array still goes to the validator.
      /// </summary>
      internal void Validate( IDataValidator validationEngine ) {
        if( this.Information == null ) {
          throw new ArgumentNullException( "Information", "The place configuration cannot be NULL." );
        }

        // Goes through the setter, so on a sealed place whose types are null this throws
        // InvalidOperationException instead of validating.
        if( this.AvailableSignalizationTypes == null ) {
          this.AvailableSignalizationTypes = new SignalizationType[0];
        }

        // ThrowOnFailure stops at the first failing part. The channels, chart and display are then
        // not validated.
        validationEngine.Validate( this.AvailableSignalizationTypes ).ThrowOnFailure();

        if( this.Channels != null ) {
          validationEngine.Validate( this.Channels ).ThrowOnFailure();
        }

        // The chart is validated before the display, so a chart failure hides any display failure.
        this.ChartConfiguration?.Validate( validationEngine );
        this.DisplayConfiguration?.Validate( validationEngine );
      }

      internal void Seal() {
        this._isSealed = true;

        // Information is not sealed from here, so its own members remain as changeable as that
        // type allows.
        this.ChartConfiguration?.Seal();
        this.DisplayConfiguration?.Seal();
      }

      internal void Release() {
        this._isSealed = false;

        this.ChartConfiguration?.Release();
        this.DisplayConfiguration?.Release();
      }

      private void ThrowIfSealed() {
        if( this._isSealed ) {
          // When Information is known, its Id and Name go into Exception.Data under "PlaceId" and
          // "PlaceName", so a handler can tell which place refused the change.
          if( this.Information != null ) {
            var error = new InvalidOperationException( "The place configuration cannot be changed anymore because it is already in use." ) {
              Data = {
                ["PlaceId"] = this.Information.Id,
                ["PlaceName"] = this.Information.Name
              }
            };

            throw error;
          }

          throw new InvalidOperationException( "The place configuration cannot be changed anymore because it is already in use." );
        }
      }

      /// <summary>
      /// Returns a value indicating whether the specified object is equal to the current instance using value semantics.
      /// </summary>
      /// <returns>
      /// True if the object is considered equal, False otherwise.
      /// </returns>
      /// <param name="other">
      /// The object to compare with the current instance.
      /// </param>
      public Boolean Equals( Place other ) {
        if( other is null ) {
          return false;
        }

        if( Object.ReferenceEquals( this, other ) ) {
          return true;
        }

        // Arrays are compared element by element in order. For example, lamps { Green, Yellow }
        // and { Yellow, Green } make two places unequal. Reference members use their own Equals,
        // and two nulls count as equal.
        return Object.Equals( this.Information, other.Information ) &&
               Object.Equals( this.ChartConfiguration, other.ChartConfiguration ) &&
               Object.Equals( this.DisplayConfiguration, other.DisplayConfiguration ) &&
               StructuralComparisons.StructuralEqualityComparer.Equals( this.Channels, other.Channels ) &&
               StructuralComparisons.StructuralEqualityComparer.Equals( this.AvailableSignalizationTypes, other.AvailableSignalizationTypes ) &&
               this.DefaultSampleInterval.Equals( other.DefaultSampleInterval );
      }

      /// <summary>
      /// Returns a value indicating whether the specified object is equal to the current instance using value semantics.
      /// </summary>
      /// <returns>
      /// True if the object is considered equal, False otherwise.
      /// </returns>
      /// <param name="obj">
      /// The object to compare with the current instance.
      /// </param>
      public override Boolean Equals( Object obj ) {
        if( obj is null ) {
          return false;
        }

        if( Object.ReferenceEquals( this, obj ) ) {
          return true;
        }

        if( obj.GetType() != this.GetType() ) {
          return false;
        }

        return this.Equals( (Place)obj );
      }

      /// <summary>
      /// Gets the value that represents the hash-code value of the current instance.
      /// </summary>
      /// <returns>
      ///   <see cref="Int32"/> that represents the has-code value of the current instance.
      /// </returns>
      public override Int32 GetHashCode() {
        unchecked {
          var hashCode = ( this.Information != null ? this.Information.GetHashCode() : 0 );
          hashCode = ( hashCode * 397 ) ^ ( this.ChartConfiguration != null ? this.ChartConfiguration.GetHashCode() : 0 );
          hashCode = ( hashCode * 397 ) ^ ( this.DisplayConfiguration != null ? this.DisplayConfiguration.GetHashCode() : 0 );
          hashCode = ( hashCode * 397 ) ^ ( this.Channels != null ? StructuralComparisons.StructuralEqualityComparer.GetHashCode( this.Channels ) : 0 );
          hashCode = ( hashCode * 397 ) ^ ( this.AvailableSignalizationTypes != null ? StructuralComparisons.StructuralEqualityComparer.GetHashCode( this.AvailableSignalizationTypes ) : 0 );
          hashCode = ( hashCode * 397 ) ^ this.DefaultSampleInterval.GetHashCode();
          return hashCode;
        }
      }

      /// <summary>
      /// Compares the specified left operand with the specified right operand for equality.
      /// </summary>
      /// <returns>
      /// True if both instances are equal; False otherwise.
      /// </returns>
      /// <param name="left">
      /// The left operand.
      /// </param>
      /// <param name="right">
      /// The right operand.
      /// </param>
      public static Boolean operator ==( Place left, Place right ) {
        return Object.Equals( left, right );
      }

      /// <summary>
      /// Compares the specified left operand with the specified right operand for inequality.
      /// </summary>
      /// <returns>
      /// True if both instances are not equal; False otherwise.
      /// </returns>
      /// <param name="left">
      /// The left operand.
      /// </param>
      /// <param name="right">
      /// The right operand.
      /// </param>
      public static Boolean operator !=( Place left, Place right ) {
        return !Object.Equals( left, right );
      }
    }

    /// <summary>
    /// Represetns the configuration for the display area.
    /// </summary>
    public class DisplayConfiguration : IEquatable<DisplayConfiguration> {
      private Boolean _isSealed;
      private ResultArea[] _resultAreas;
      private TextArea[] _textAreas;
      private Boolean _clearTextAreas;

      /// <summary>
      /// Gets or sets the value that represents the result areas.
      /// </summary>
      public ResultArea[] ResultAreas {
        get { return this._resultAreas; }
        set {
          this.ThrowIfSealed();
          this._resultAreas = value;
        }
      }

      /// <summary>
      /// Gets or sets the value that represents the text areas.
      /// </summary>
      public TextArea[] TextAreas {
        get { return this._textAreas; }
        set {
          this.ThrowIfSealed();
          this._textAreas = value;
        }
      }

      /// <summary>
      /// Gets or sets the value that indicates whether the text areas should be cleared.
      /// </summary>
      public Boolean ClearTextAreas {
        get { return this._clearTextAreas; }
        set {
          this.ThrowIfSealed();
          this._clearTextAreas = value;
        }
      }

      /// <summary>
      /// The two overloads are chosen by array type, so a null argument must be cast to
      /// ResultArea[] or TextArea[] to compile. Neither checks the seal.
      /// </summary>
      internal void InjectAreas( ResultArea[] areas ) {
        this._resultAreas = areas;
      }

      internal void InjectAreas( TextArea[] areas ) {
        this._textAreas = areas;
      }

      /// <summary>
      /// A display has no child parts, so sealing only sets its own flag.
      /// </summary>
      internal void Seal() {
        this._isSealed = true;
      }

      internal void Release() {
        this._isSealed = false;
      }

      private void ThrowIfSealed() {
        if( this._isSealed ) {
          throw new InvalidOperationException( "The display configuration cannot be changed anymore because it is already in use." );
        }
      }

      internal void Validate( IDataValidator validationEngine ) {
        // Null and empty arrays are both skipped, so the validator only ever receives a non-empty
        // array. Result areas are checked first, and a failure there stops the text-area check.
        if( ( this.ResultAreas != null ) && this.ResultAreas.Any() ) {
          validationEngine.Validate( this.ResultAreas ).ThrowOnFailure();
        }

        if( ( this.TextAreas != null ) && this.TextAreas.Any() ) {
          validationEngine.Validate( this.TextAreas ).ThrowOnFailure();
        }
      }

      /// <summary>
      /// Returns a value indicating whether the specified object is equal to the current instance using value semantics.
      /// </summary>
      /// <returns>
      /// True if the object is considered equal, False otherwise.
      /// </returns>
      /// <param name="other">
      /// The object to compare with the current instance.
      /// </param>
      public Boolean Equals( DisplayConfiguration other ) {
        if( other is null ) {
          return false;
        }

        if( Object.ReferenceEquals( this, other ) ) {
          return true;
        }

        // Uses the fields rather than the properties. Area arrays are equal only with the same
        // length and element-wise equal areas in the same order.
        return StructuralComparisons.StructuralEqualityComparer.Equals( this._resultAreas, other._resultAreas )
          && StructuralComparisons.StructuralEqualityComparer.Equals( this._textAreas, other._textAreas )
          ;
      }

      /// <summary>
      /// Returns a value indicating whether the specified object is equal to the current instance using value semantics.
      /// </summary>
      /// <returns>
      /// True if the object is considered equal, False otherwise.
      /// </returns>
      /// <param name="obj">
      /// The object to compare with the current instance.
      /// </param>
      public override Boolean Equals( Object obj ) {
        if( obj is null ) {
          return false;
        }

        if( Object.ReferenceEquals( this, obj ) ) {
          return true;
        }

        if( obj.GetType() != this.GetType() ) {
          return false;
        }

        return this.Equals( (DisplayConfiguration)obj );
      }

      /// <summary>
      /// Gets the value that represents the hash-code value of the current instance.
      /// </summary>
      /// <returns>
      ///   <see cref="Int32"/> that represents the has-code value of the current instance.
      /// </returns>
      public override Int32 GetHashCode() {
        unchecked {
          var hashCode = ( this._resultAreas != null ? StructuralComparisons.StructuralEqualityComparer.GetHashCode( this._resultAreas ) : 0 );
          hashCode = ( hashCode * 397 ) ^ ( this._textAreas != null ? StructuralComparisons.StructuralEqualityComparer.GetHashCode( this._textAreas ) : 0 );
          return hashCode;
        }
      }

      /// <summary>
      /// Compares the specified left operand with the specified right operand for equality.
      /// </summary>
      /// <returns>
      /// True if both instances are equal; False otherwise.
      /// </returns>
      /// <param name="left">
      /// The left operand.
      /// </param>
      /// <param name="right">
      /// The right operand.
      /// </param>
      public static Boolean operator ==( DisplayConfiguration left, DisplayConfiguration right ) {
        return Object.Equals( left, right );
      }

      /// <summary>
      /// Compares the specified left operand with the specified right operand for inequality.
      /// </summary>
      /// <returns>
      /// True if both instances are not equal; False otherwise.
      /// </returns>
      /// <param name="left">
      /// The left operand.
      /// </param>
      /// <param name="right">
      /// The right operand.
      /// </param>
      public static Boolean operator !=( DisplayConfiguration left, DisplayConfiguration right ) {
        return !Object.Equals( left, right );
      }
    }

    /// <summary>
    /// Represets the configuration for the chart.
    /// </summary>
    public class ChartConfiguration : IEquatable<ChartConfiguration> {
      private Boolean _isSealed;
      private XAxisConfiguration _xAxis;
      private YAxisConfiguration[] _yAxes;

      /// <summary>
      /// Gets the value that represents the x-axis configuration.
      /// </summary>
      public XAxisConfiguration XAxis {
        get { return this._xAxis; }
        set {
          this.ThrowIfSealed();
          this._xAxis = value;
        }
      }

      /// <summary>
      /// Gets the value that represents the y-axes configuration.
      /// </summary>
      public YAxisConfiguration[] YAxes {
        get { return this._yAxes; }
        set {
          this.ThrowIfSealed();
          this._yAxes = value;
        }
      }

      /// <summary>
      /// Replaces both axes at once without the seal check, so a sealed chart can still be
      /// reconfigured through this path.
      /// </summary>
      internal void InjectConfiguration( XAxisConfiguration xAxis, YAxisConfiguration[] yAxes ) {
        this._xAxis = xAxis;
        this._yAxes = yAxes;
      }

      internal void Seal() {
        this._isSealed = true;
      }

      internal void Release() {
        this._isSealed = false;
      }

      private void ThrowIfSealed() {
        if( this._isSealed ) {
          throw new InvalidOperationException( "The chart configuration cannot be changed anymore because it is already in use." );
        }
      }

      /// <summary>
      /// Neither axis is checked for null here; null is passed to the validator as is. The x-axis
      /// is validated first, and a failure there stops the y-axes check.
      /// </summary>
      internal void Validate( IDataValidator validationEngine ) {
        validationEngine.Validate( this.XAxis ).ThrowOnFailure();
        validationEngine.Validate( this.YAxes ).ThrowOnFailure();
      }

      /// <summary>
      /// Returns a value indicating whether the specified object is equal to the current instance using value semantics.
      /// </summary>
      /// <returns>
      /// True if the object is considered equal, False otherwise.
      /// </returns>
      /// <param name="other">
      /// The object to compare with the current instance.
      /// </param>
      public Boolean Equals( ChartConfiguration other ) {
        if( other is null ) {
          return false;
        }

        if( Object.ReferenceEquals( this, other ) ) {
          return true;
        }

        // The x-axes are compared with their own Equals. The y-axis arrays are compared element by
        // element in order, so reordering the axes makes two charts unequal.
        return Object.Equals( this._xAxis, other._xAxis )
          && StructuralComparisons.StructuralEqualityComparer.Equals( this._yAxes, other._yAxes )
          ;
      }

      /// <summary>
      /// Returns a value indicating whether the specified object is equal to the current instance using value semantics.
      /// </summary>
      /// <returns>
      /// True if the object is considered equal, False otherwise.
      /// </returns>
      /// <param name="obj">
      /// The object to compare with the current instance.
      /// </param>
      public override Boolean Equals( Object obj ) {
        if( obj is null ) {
          return false;
        }

        if( Object.ReferenceEquals( this, obj ) ) {
          return true;
        }

        if( obj.GetType() != this.GetType() ) {
          return false;
        }

        return this.Equals( (ChartConfiguration)obj );
      }

      /// <summary>
      /// Gets the value that represents the hash-code value of the current instance.
      /// </summary>
      /// <returns>
      ///   <see cref="Int32"/> that represents the has-code value of the current instance.
      /// </returns>
      public override Int32 GetHashCode() {
        unchecked {
          return ( ( this._xAxis != null ? this._xAxis.GetHashCode() : 0 ) * 397 ) ^ ( this._yAxes != null ? StructuralComparisons.StructuralEqualityComparer.GetHashCode( this._yAxes ) : 0 );
        }
      }

      /// <summary>
      /// Compares the specified left operand with the specified right operand for equality.
      /// </summary>
      /// <returns>
      /// True if both instances are equal; False otherwise.
      /// </returns>
      /// <param name="left">
      /// The left operand.
      /// </param>
      /// <param name="right">
      /// The right operand.
      /// </param>
      public static Boolean operator ==( ChartConfiguration left, ChartConfiguration right ) {
        return Object.Equals( left, right );
      }

      /// <summary>
      /// Compares the specified left operand with the specified right operand for inequality.
      /// </summary>
      /// <returns>
      /// True if both instances are not equal; False otherwise.
      /// </returns>
      /// <param name="left">
      /// The left operand.
      /// </param>
      /// <param name="right">
      /// The right operand.
      /// </param>
      public static Boolean operator !=( ChartConfiguration left, ChartConfiguration right ) {
        return !Object.Equals( left, right );
      }
    }
  }
}
