namespace Cynerix.MultilabGlobal.Wpf.Client.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   This piece holds the generated header and the first slice of keys (up to
    ///   CommunicationPlaceB, where Resources.Designer.cs goes on).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Cynerix.MultilabGlobal.Wpf.Client.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Activate preset.
        /// </summary>
        public static string ActivatePreset {
            get {
                return ResourceManager.GetString("ActivatePreset", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Activate preset question.
        /// </summary>
        public static string ActivatePresetQuestion {
            get {
                return ResourceManager.GetString("ActivatePresetQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Activatingset.
        /// </summary>
        public static string Activatingset {
            get {
                return ResourceManager.GetString("Activatingset", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All stations.
        /// </summary>
        public static string AllStations {
            get {
                return ResourceManager.GetString("AllStations", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Application type copper.
        /// </summary>
        public static string ApplicationTypeCopper {
            get {
                return ResourceManager.GetString("ApplicationTypeCopper", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Application type hot metal silicon.
        /// </summary>
        public static string ApplicationTypeHotMetalSilicon {
            get {
                return ResourceManager.GetString("ApplicationTypeHotMetalSilicon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Application type hot metal sulphur.
        /// </summary>
        public static string ApplicationTypeHotMetalSulphur {
            get {
                return ResourceManager.GetString("ApplicationTypeHotMetalSulphur", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Application type multilance TSC.
        /// </summary>
        public static string ApplicationTypeMultilanceTSC {
            get {
                return ResourceManager.GetString("ApplicationTypeMultilanceTSC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Application type multilance TSO.
        /// </summary>
        public static string ApplicationTypeMultilanceTSO {
            get {
                return ResourceManager.GetString("ApplicationTypeMultilanceTSO", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Application type temp carbon.
        /// </summary>
        public static string ApplicationTypeTempCarbon {
            get {
                return ResourceManager.GetString("ApplicationTypeTempCarbon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Application type temperature oxygen.
        /// </summary>
        public static string ApplicationTypeTemperatureOxygen {
            get {
                return ResourceManager.GetString("ApplicationTypeTemperatureOxygen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Apply.
        /// </summary>
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Area.
        /// </summary>
        public static string Area {
            get {
                return ResourceManager.GetString("Area", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ascii.
        /// </summary>
        public static string Ascii {
            get {
                return ResourceManager.GetString("Ascii", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ascii telegram.
        /// </summary>
        public static string AsciiTelegram {
            get {
                return ResourceManager.GetString("AsciiTelegram", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bcd output communication.
        /// </summary>
        public static string BcdOutputCommunication {
            get {
                return ResourceManager.GetString("BcdOutputCommunication", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannotchangeapplicationtypebecauseitisusedbythefollowingformulas.
        /// </summary>
        public static string Cannotchangeapplicationtypebecauseitisusedbythefollowingformulas {
            get {
                return ResourceManager.GetString("Cannotchangeapplicationtypebecauseitisusedbythefollowingformulas", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change PIN.
        /// </summary>
        public static string ChangePIN {
            get {
                return ResourceManager.GetString("ChangePIN", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change PIN errors.
        /// </summary>
        public static string Changepinerrors {
            get {
                return ResourceManager.GetString("Changepinerrors", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change time zone.
        /// </summary>
        public static string ChangeTimeZone {
            get {
                return ResourceManager.GetString("ChangeTimeZone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change time zone confirmation.
        /// </summary>
        public static string ChangeTimeZoneConfirmation {
            get {
                return ResourceManager.GetString("ChangeTimeZoneConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changing instrument name requires reboot.
        /// </summary>
        public static string ChangingInstrumentNameRequiresReboot {
            get {
                return ResourceManager.GetString("ChangingInstrumentNameRequiresReboot", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changing PIN code succeeded.
        /// </summary>
        public static string Changingpincodesucceeded {
            get {
                return ResourceManager.GetString("Changingpincodesucceeded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color scheme restart message.
        /// </summary>
        public static string ColorSchemeRestartMessage {
            get {
                return ResourceManager.GetString("ColorSchemeRestartMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color scheme restart title.
        /// </summary>
        public static string ColorSchemeRestartTitle {
            get {
                return ResourceManager.GetString("ColorSchemeRestartTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Comment.
        /// </summary>
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Communication.
        /// </summary>
        public static string communication {
            get {
                return ResourceManager.GetString("communication", resourceCulture);
            }
        }
    }
}
