/*
 * Holds chart display settings as properties that raise change notifications: axis colors, axis
 * thicknesses and three placeholder texts. It moves them to and from a two-level parameter
 * dictionary keyed by place and numeric parameter id. BeginEdit loads the values from Place1
 * entries, opens an edit on fourteen related Place1 parameters, resets the color scheme to 0 and
 * then opens the entity's own edit. EndEdit writes the current values into those fourteen ids for
 * both Place1 and Place2 and commits each one, so the two places end up identical; CancelEdit
 * cancels the same ids in both places. The edit methods form a sequence: BeginEdit, then property
 * changes, then either EndEdit or CancelEdit on the same dictionary.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    #region Namespace declarations
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;
    using Cynerix.MultilabGlobal.CustomCollections;
    using Place;
    #endregion

    /// <summary>
    /// Represents the screen display settings (axis colors, thicknesses and placeholder texts)
    /// </summary>
    public class ScreenDisplayConfiguration : DataEntityBase
    {
        #region Private fields

        /// <summary>
        /// Color scheme index; starts at 0, and BeginEdit forces it back to 0 without raising a
        /// change notification.
        /// </summary>
        private int _colorscheme;
        /// <summary>
        /// Axis colors are stored as Color values but read and written through their Name strings;
        /// the tertiary color has no initializer and starts as the default Color value.
        /// </summary>
        private Color _primaryaxiscolor = Color.Red;
        private Color _secondaryaxiscolor = Color.LimeGreen;
        private Color _tertiaryaxiscolor;
        /// <summary>
        /// Primary and secondary thicknesses default to 2; the tertiary thickness has no
        /// initializer and so starts at 0.
        /// </summary>
        private int _primaryaxisthickness = 2;
        private int _secondaryaxisthickness = 2;
        private int _tertiaryaxisthickness;
        /// <summary>
        /// Default placeholder texts, replaced by BeginEdit with the values held in parameters 226,
        /// 227 and 228.
        /// </summary>
        private string _calculationerror = "Error";
        private string _missingdata = "NoEval";
        private string _notapplicable = "";

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenDisplayConfiguration"/> class
        /// </summary>
        public ScreenDisplayConfiguration()
        {

        }

        #region Public Properties

        public int ColorScheme
        {
            get { return this._colorscheme; }
            set
            {
                // Every setter in this class follows this pattern: it assigns and calls
                // OnPropertyChanged with the property name only when the new value differs, so
                // assigning the current value again raises nothing.
                if (this._colorscheme != value)
                {
                    this._colorscheme = value;
                    OnPropertyChanged("ColorScheme");
                }
            }
        }

        /// <summary>
        /// Exposes the primary color by name, "Red" by default; the setter compares names, so
        /// assigning "Red" again does nothing, and any other string is turned into a Color through
        /// Color.FromName.
        /// </summary>
        public string PrimaryAxisColor
        {
            get { return _primaryaxiscolor.Name; }
            set
            {
                if (_primaryaxiscolor.Name != value)
                {
                    _primaryaxiscolor = Color.FromName(value);
                    OnPropertyChanged("PrimaryAxisColor");
                }
            }
        }
        /// <summary>
        /// Not serialized; it is rebuilt on each read by parsing the stored name with
        /// ColorTranslator.FromHtml, so the default name "Red" yields the named color Red.
        /// </summary>
        [XmlIgnore]
        public Color PrimaryAxisColorObject
        {
            get { return ColorTranslator.FromHtml(PrimaryAxisColor); }
        }
        /// <summary>
        /// Same name-based storage as the primary color; the default name is "LimeGreen".
        /// </summary>
        public string SecondaryAxisColor
        {
            get { return _secondaryaxiscolor.Name; }
            set
            {
                if (_secondaryaxiscolor.Name != value)
                {
                    _secondaryaxiscolor = Color.FromName(value);
                    OnPropertyChanged("SecondaryAxisColor");
                }
            }
        }
        /// <summary>
        /// Derived on each read from the secondary color name, the same way as
        /// PrimaryAxisColorObject, and likewise excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public Color SecondaryAxisColorObject
        {
            get { return ColorTranslator.FromHtml(SecondaryAxisColor); }
        }
        /// <summary>
        /// Unlike the other two colors, this one is never read from or written to the parameter
        /// dictionary by the edit methods; it only changes through this setter.
        /// </summary>
        public string TertiaryAxisColor
        {
            get { return _tertiaryaxiscolor.Name; }
            set
            {
                if (_tertiaryaxiscolor.Name == null
                    || _tertiaryaxiscolor.Name != value)
                {
                    _tertiaryaxiscolor = Color.FromName(value);
                    OnPropertyChanged("TertiaryAxisColor");
                }
            }
        }

        /// <summary>
        /// Mapped to parameter 229 in both places by the edit methods.
        /// </summary>
        public int PrimaryAxisThickness
        {
            get { return this._primaryaxisthickness; }
            set
            {
                if (this._primaryaxisthickness != value)
                {
                    this._primaryaxisthickness = value;
                    OnPropertyChanged("PrimaryAxisThickness");
                }
            }
        }

        /// <summary>
        /// Mapped to parameter 230 in both places by the edit methods.
        /// </summary>
        public int SecondaryAxisThickness
        {
            get { return this._secondaryaxisthickness; }
            set
            {
                if (this._secondaryaxisthickness != value)
                {
                    this._secondaryaxisthickness = value;
                    OnPropertyChanged("SecondaryAxisThickness");
                }
            }
        }

        /// <summary>
        /// Mapped to parameter 231 in both places by the edit methods; unlike the tertiary color,
        /// it is loaded and saved.
        /// </summary>
        public int TertiaryAxisThickness
        {
            get { return this._tertiaryaxisthickness; }
            set
            {
                if (this._tertiaryaxisthickness != value)
                {
                    this._tertiaryaxisthickness = value;
                    OnPropertyChanged("TertiaryAxisThickness");
                }
            }
        }

        /// <summary>
        /// Mapped to parameter 226; string inequality is used, so changing from a text to null, or
        /// from null to a text, both count as changes and raise notification.
        /// </summary>
        public string CalculationError
        {
            get { return this._calculationerror; }
            set
            {
                if (this._calculationerror != value)
                {
                    this._calculationerror = value;
                    OnPropertyChanged("CalculationError");
                }
            }
        }

        /// <summary>
        /// Mapped to parameter 227 in both places by the edit methods.
        /// </summary>
        public string MissingData
        {
            get { return this._missingdata; }
            set
            {
                if (this._missingdata != value)
                {
                    this._missingdata = value;
                    OnPropertyChanged("MissingData");
                }
            }
        }

        /// <summary>
        /// Mapped to parameter 228 in both places by the edit methods.
        /// </summary>
        public string NotApplicable
        {
            get { return this._notapplicable; }
            set
            {
                if (this._notapplicable != value)
                {
                    this._notapplicable = value;
                    OnPropertyChanged("NotApplicable");
                }
            }
        }
        #endregion

        #region IEditable Functions impl

        /// <summary>
        /// Begins an edit on an object.
        /// </summary>
        public void BeginEdit(ref SerializableDictionary<Place.Places, SerializableDictionary<int, UsedParameter>> paramDictionary)
        {
            // Values are read from Place1 only; Place2 is never read here, and EndEdit later
            // overwrites its entries to match. The primary color comes from id 42 and the
            // secondary from id 47, although more ids receive the same colors on save. Assigning
            // through the properties raises notifications for each value that differs.
            PrimaryAxisColor = paramDictionary[Places.Place1][42].ParamAlphanumericValue;
            SecondaryAxisColor = paramDictionary[Places.Place1][47].ParamAlphanumericValue;
            // Thicknesses are read through ParamIntegerValue.Value of ids 229, 230 and 231, in the
            // same order as their properties.
            PrimaryAxisThickness = paramDictionary[Places.Place1][229].ParamIntegerValue.Value;
            SecondaryAxisThickness = paramDictionary[Places.Place1][230].ParamIntegerValue.Value;
            TertiaryAxisThickness = paramDictionary[Places.Place1][231].ParamIntegerValue.Value;
            CalculationError = paramDictionary[Places.Place1][226].ParamAlphanumericValue;
            MissingData = paramDictionary[Places.Place1][227].ParamAlphanumericValue;
            NotApplicable = paramDictionary[Places.Place1][228].ParamAlphanumericValue;

            // Opens an edit on all fourteen Place1 ids that EndEdit writes: five for the primary
            // color (42, 126, 109, 171, 210), three for the secondary color (47, 131, 176), three
            // thicknesses and three texts. Ids 126, 109, 171, 210, 131 and 176 are not read above;
            // they only receive copies on save.
            paramDictionary[Places.Place1][42].BeginEdit();
            paramDictionary[Places.Place1][126].BeginEdit();
            paramDictionary[Places.Place1][109].BeginEdit();
            paramDictionary[Places.Place1][171].BeginEdit();
            paramDictionary[Places.Place1][210].BeginEdit();
            paramDictionary[Places.Place1][47].BeginEdit();
            paramDictionary[Places.Place1][131].BeginEdit();
            paramDictionary[Places.Place1][176].BeginEdit();
            paramDictionary[Places.Place1][229].BeginEdit();
            paramDictionary[Places.Place1][230].BeginEdit();
            paramDictionary[Places.Place1][231].BeginEdit();
            paramDictionary[Places.Place1][226].BeginEdit();
            paramDictionary[Places.Place1][227].BeginEdit();
            paramDictionary[Places.Place1][228].BeginEdit();

            // Writes the field directly rather than the property, so no ColorScheme change
            // notification is raised even when the previous value was nonzero.
            _colorscheme = 0;// Always reset user to standard colors scheme and save it.

            // The entity's own parameterless BeginEdit from the base class runs last, after all
            // values are loaded and the scheme is reset.
            this.BeginEdit();
        }

        /// <summary>
        /// Saves pending changes on an object.
        /// </summary>
        public void EndEdit(ref SerializableDictionary<Place.Places, SerializableDictionary<int, UsedParameter>> paramDictionary)
        {
            // Each color fans out to several ids. With the default "Red", ids 42, 126, 109, 171
            // and 210 all receive "Red", and ids 47, 131 and 176 all receive the secondary name
            // "LimeGreen".
            paramDictionary[Places.Place1][42].ParamAlphanumericValue = PrimaryAxisColor;
            paramDictionary[Places.Place1][126].ParamAlphanumericValue = PrimaryAxisColor;
            paramDictionary[Places.Place1][109].ParamAlphanumericValue = PrimaryAxisColor;
            paramDictionary[Places.Place1][171].ParamAlphanumericValue = PrimaryAxisColor;
            paramDictionary[Places.Place1][210].ParamAlphanumericValue = PrimaryAxisColor;
            paramDictionary[Places.Place1][47].ParamAlphanumericValue = SecondaryAxisColor;
            paramDictionary[Places.Place1][131].ParamAlphanumericValue = SecondaryAxisColor;
            paramDictionary[Places.Place1][176].ParamAlphanumericValue = SecondaryAxisColor;
            // The three thicknesses go back to the same ids they were read from, 229, 230 and 231.
            paramDictionary[Places.Place1][229].ParamIntegerValue = PrimaryAxisThickness;
            paramDictionary[Places.Place1][230].ParamIntegerValue = SecondaryAxisThickness;
            paramDictionary[Places.Place1][231].ParamIntegerValue = TertiaryAxisThickness;
            paramDictionary[Places.Place1][226].ParamAlphanumericValue = CalculationError;
            paramDictionary[Places.Place1][227].ParamAlphanumericValue = MissingData;
            paramDictionary[Places.Place1][228].ParamAlphanumericValue = NotApplicable;

            // All Place1 assignments come before any EndEdit call, so every parameter already
            // holds its new value when its edit is ended.
            paramDictionary[Places.Place1][42].EndEdit();
            paramDictionary[Places.Place1][126].EndEdit();
            paramDictionary[Places.Place1][109].EndEdit();
            paramDictionary[Places.Place1][171].EndEdit();
            paramDictionary[Places.Place1][210].EndEdit();
            paramDictionary[Places.Place1][47].EndEdit();
            paramDictionary[Places.Place1][131].EndEdit();
            paramDictionary[Places.Place1][176].EndEdit();
            paramDictionary[Places.Place1][229].EndEdit();
            paramDictionary[Places.Place1][230].EndEdit();
            paramDictionary[Places.Place1][231].EndEdit();
            paramDictionary[Places.Place1][226].EndEdit();
            paramDictionary[Places.Place1][227].EndEdit();
            paramDictionary[Places.Place1][228].EndEdit();

            // Place2 receives the same fourteen values, which keeps both places in step; these
            // entries are written and committed here only, as BeginEdit opened edits on Place1
            // alone.
            paramDictionary[Places.Place2][42].ParamAlphanumericValue = PrimaryAxisColor;
            paramDictionary[Places.Place2][126].ParamAlphanumericValue = PrimaryAxisColor;
            paramDictionary[Places.Place2][109].ParamAlphanumericValue = PrimaryAxisColor;
            paramDictionary[Places.Place2][171].ParamAlphanumericValue = PrimaryAxisColor;
            paramDictionary[Places.Place2][210].ParamAlphanumericValue = PrimaryAxisColor;
            paramDictionary[Places.Place2][47].ParamAlphanumericValue = SecondaryAxisColor;
            paramDictionary[Places.Place2][131].ParamAlphanumericValue = SecondaryAxisColor;
            paramDictionary[Places.Place2][176].ParamAlphanumericValue = SecondaryAxisColor;
            paramDictionary[Places.Place2][229].ParamIntegerValue = PrimaryAxisThickness;
            paramDictionary[Places.Place2][230].ParamIntegerValue = SecondaryAxisThickness;
            paramDictionary[Places.Place2][231].ParamIntegerValue = TertiaryAxisThickness;
            paramDictionary[Places.Place2][226].ParamAlphanumericValue = CalculationError;
            paramDictionary[Places.Place2][227].ParamAlphanumericValue = MissingData;
            paramDictionary[Places.Place2][228].ParamAlphanumericValue = NotApplicable;

            paramDictionary[Places.Place2][42].EndEdit();
            paramDictionary[Places.Place2][126].EndEdit();
            paramDictionary[Places.Place2][109].EndEdit();
            paramDictionary[Places.Place2][171].EndEdit();
            paramDictionary[Places.Place2][210].EndEdit();
            paramDictionary[Places.Place2][47].EndEdit();
            paramDictionary[Places.Place2][131].EndEdit();
            paramDictionary[Places.Place2][176].EndEdit();
            paramDictionary[Places.Place2][229].EndEdit();
            paramDictionary[Places.Place2][230].EndEdit();
            paramDictionary[Places.Place2][231].EndEdit();
            paramDictionary[Places.Place2][226].EndEdit();
            paramDictionary[Places.Place2][227].EndEdit();
            paramDictionary[Places.Place2][228].EndEdit();

            // The base EndEdit runs after the parameters of both places are committed. The ref
            // dictionary argument is never reassigned by these methods; only its entries are
            // changed.
            this.EndEdit();
        }

        /// <summary>
        /// Discards pending changes on an object.
        /// </summary>
        public void CancelEdit(ref SerializableDictionary<Place.Places, SerializableDictionary<int, UsedParameter>> paramDictionary)
        {
            // Cancels the same fourteen ids in Place1 and then in Place2; this method assigns no
            // property of this object itself.
            paramDictionary[Places.Place1][42].CancelEdit();
            paramDictionary[Places.Place1][126].CancelEdit();
            paramDictionary[Places.Place1][109].CancelEdit();
            paramDictionary[Places.Place1][171].CancelEdit();
            paramDictionary[Places.Place1][210].CancelEdit();
            paramDictionary[Places.Place1][47].CancelEdit();
            paramDictionary[Places.Place1][131].CancelEdit();
            paramDictionary[Places.Place1][176].CancelEdit();
            paramDictionary[Places.Place1][229].CancelEdit();
            paramDictionary[Places.Place1][230].CancelEdit();
            paramDictionary[Places.Place1][231].CancelEdit();
            paramDictionary[Places.Place1][226].CancelEdit();
            paramDictionary[Places.Place1][227].CancelEdit();
            paramDictionary[Places.Place1][228].CancelEdit();

            paramDictionary[Places.Place2][42].CancelEdit();
            paramDictionary[Places.Place2][126].CancelEdit();
            paramDictionary[Places.Place2][109].CancelEdit();
            paramDictionary[Places.Place2][171].CancelEdit();
            paramDictionary[Places.Place2][210].CancelEdit();
            paramDictionary[Places.Place2][47].CancelEdit();
            paramDictionary[Places.Place2][131].CancelEdit();
            paramDictionary[Places.Place2][176].CancelEdit();
            paramDictionary[Places.Place2][229].CancelEdit();
            paramDictionary[Places.Place2][230].CancelEdit();
            paramDictionary[Places.Place2][231].CancelEdit();
            paramDictionary[Places.Place2][226].CancelEdit();
            paramDictionary[Places.Place2][227].CancelEdit();
            paramDictionary[Places.Place2][228].CancelEdit();

            // The entity's own base CancelEdit runs last, after every parameter edit has been
            // cancelled.
            this.CancelEdit();
        }

        #endregion

        /// <summary>
        /// Converts the Object to a string
        /// </summary>
        /// <returns>a string describing the object</returns>
        public override string ToString()
        {
            // Output is the runtime type name, " [", one name=value line per property, each ending
            // in a newline, and then "]". With default values it starts
            // "ScreenDisplayConfiguration [ColorScheme=0", with "PrimaryAxisColor=Red" on the next
            // line; a subclass prints its own type name.
            try
            {
                StringBuilder buffer = new StringBuilder(this.GetType().Name + " [");

                buffer.AppendFormat("{0}={1}{2}", "ColorScheme", this.ColorScheme.ToString(), Environment.NewLine);
                buffer.AppendFormat("{0}={1}{2}", "PrimaryAxisColor", this.PrimaryAxisColor.ToString(), Environment.NewLine);
                buffer.AppendFormat("{0}={1}{2}", "SecondaryAxisColor", this.SecondaryAxisColor.ToString(), Environment.NewLine);
                buffer.AppendFormat("{0}={1}{2}", "TertiaryAxisColor", this.TertiaryAxisColor.ToString(), Environment.NewLine);
                buffer.AppendFormat("{0}={1}{2}", "PrimaryAxisThickness", this.PrimaryAxisThickness.ToString(), Environment.NewLine);
                buffer.AppendFormat("{0}={1}{2}", "SecondaryAxisThickness", this.SecondaryAxisThickness.ToString(), Environment.NewLine);
                buffer.AppendFormat("{0}={1}{2}", "TertiaryAxisThickness", this.TertiaryAxisThickness.ToString(), Environment.NewLine);
                // The three text properties print "NULL" when null; the color and integer
                // properties are printed without a null check.
                buffer.AppendFormat("{0}={1}{2}", "CalculationError", this.CalculationError == null ? "NULL" : this.CalculationError.ToString(), Environment.NewLine);
                buffer.AppendFormat("{0}={1}{2}", "MissingData", this.MissingData == null ? "NULL" : this.MissingData.ToString(), Environment.NewLine);
                buffer.AppendFormat("{0}={1}{2}", "NotApplicable", this.NotApplicable == null ? "NULL" : this.NotApplicable.ToString(), Environment.NewLine);

                buffer.Append("]");
                return buffer.ToString();
            }
            catch
            {
                // Any exception while building the text is caught and replaced by this fixed text,
                // so an exception from the formatting above does not escape ToString.
                return this.GetType().Name + " [failed getting details]";
            }
        }
    }
}
