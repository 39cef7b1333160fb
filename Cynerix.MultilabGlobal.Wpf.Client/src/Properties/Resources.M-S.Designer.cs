namespace Cynerix.MultilabGlobal.Wpf.Client.Properties
{
    public partial class Resources
    {
        /// <summary>
        ///     Looks up a localized string similar to MV_voltage_offset.
        /// </summary>
        public static string MvVoltageOffset => ResourceManager.GetString("MvVoltageOffset", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Name.
        /// </summary>
        public static string Name => ResourceManager.GetString("Name", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Name.
        /// </summary>
        public static string Name1 => ResourceManager.GetString("Name1", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Name already in use.
        /// </summary>
        public static string NameAlreadyInUse => ResourceManager.GetString("NameAlreadyInUse", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Name already used by an evaluated result type.
        /// </summary>
        public static string NameAlreadyUsedByAnEvaluatedResultType => ResourceManager.GetString("NameAlreadyUsedByAnEvaluatedResultType", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Name already used by another formula.
        /// </summary>
        public static string NameAlreadyUsedByAnotherFormula => ResourceManager.GetString("NameAlreadyUsedByAnotherFormula", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Name cannot contain only digits.
        /// </summary>
        public static string NameCannotContainOnlyDigits => ResourceManager.GetString("NameCannotContainOnlyDigits", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Name must start with slash.
        /// </summary>
        public static string NameMustStartWithSlash => ResourceManager.GetString("NameMustStartWithSlash", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Negative.
        /// </summary>
        public static string Negative => ResourceManager.GetString("Negative", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Negative sign character.
        /// </summary>
        public static string Negativesigncharacter => ResourceManager.GetString("Negativesigncharacter", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to New pin.
        /// </summary>
        public static string Newpin => ResourceManager.GetString("Newpin", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to New pin in use.
        /// </summary>
        public static string Newpininuse => ResourceManager.GetString("Newpininuse", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to New pin verification.
        /// </summary>
        public static string Newpinverification => ResourceManager.GetString("Newpinverification", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to New pin verification does not match.
        /// </summary>
        public static string Newpinverificationdoesnotmatch => ResourceManager.GetString("Newpinverificationdoesnotmatch", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to New method.
        /// </summary>
        public static string NewSetModeRadioContent => ResourceManager.GetString("NewSetModeRadioContent", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to New telegram.
        /// </summary>
        public static string Newtelegram => ResourceManager.GetString("Newtelegram", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to NewTelegramTooltip.
        /// </summary>
        public static string NewTelegramTooltip => ResourceManager.GetString("NewTelegramTooltip", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to New version of method.
        /// </summary>
        public static string NewVersionOfSetModeRadioContent => ResourceManager.GetString("NewVersionOfSetModeRadioContent", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Next_.
        /// </summary>
        public static string Next => ResourceManager.GetString("Next", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Next heat number.
        /// </summary>
        public static string NextHeatNumber => ResourceManager.GetString("NextHeatNumber", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No.
        /// </summary>
        public static string No => ResourceManager.GetString("No", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No app available.
        /// </summary>
        public static string NoAppAvailable => ResourceManager.GetString("NoAppAvailable", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No character is provided.
        /// </summary>
        public static string NoCharacterIsProvided => ResourceManager.GetString("NoCharacterIsProvided", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No DAQ.
        /// </summary>
        public static string NoDAQ => ResourceManager.GetString("NoDAQ", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No historical measurements found.
        /// </summary>
        public static string NoHistoricalMeasurementsFound => ResourceManager.GetString("NoHistoricalMeasurementsFound", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No lance.
        /// </summary>
        public static string NoLance => ResourceManager.GetString("NoLance", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No lance connection.
        /// </summary>
        public static string NoLanceConnection => ResourceManager.GetString("NoLanceConnection", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to None.
        /// </summary>
        public static string None => ResourceManager.GetString("None", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No permissions to save.
        /// </summary>
        public static string NoPermissionsToSave => ResourceManager.GetString("NoPermissionsToSave", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No place available.
        /// </summary>
        public static string NoPlaceAvailable => ResourceManager.GetString("NoPlaceAvailable", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No probe allowed.
        /// </summary>
        public static string NoProbeAllowed => ResourceManager.GetString("NoProbeAllowed", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No protocol.
        /// </summary>
        public static string NoProtocol => ResourceManager.GetString("NoProtocol", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Normal.
        /// </summary>
        public static string Normal => ResourceManager.GetString("Normal", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No set test.
        /// </summary>
        public static string NoSetTest => ResourceManager.GetString("NoSetTest", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to n/a.
        /// </summary>
        public static string Not_applicable_label => ResourceManager.GetString("Not_applicable_label", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Not applicable.
        /// </summary>
        public static string Notapplicable => ResourceManager.GetString("Notapplicable", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Not available.
        /// </summary>
        public static string Notavailable => ResourceManager.GetString("Notavailable", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Not Available.
        /// </summary>
        public static string Notavailable1 => ResourceManager.GetString("Notavailable1", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Not finalized.
        /// </summary>
        public static string NotFinalized => ResourceManager.GetString("NotFinalized", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Not implemented yet.
        /// </summary>
        public static string Notimplementedyet => ResourceManager.GetString("Notimplementedyet", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Not in use.
        /// </summary>
        public static string NotInUse => ResourceManager.GetString("NotInUse", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Not operational.
        /// </summary>
        public static string NotOperational => ResourceManager.GetString("NotOperational", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No touch screen driver installed.
        /// </summary>
        public static string NoTouchScreenDriverInstalled => ResourceManager.GetString("NoTouchScreenDriverInstalled", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to No trending data found.
        /// </summary>
        public static string NoTrendingDataFound => ResourceManager.GetString("NoTrendingDataFound", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Nr. of samples.
        /// </summary>
        public static string NrOfSamples => ResourceManager.GetString("NrOfSamples", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Number of seconds post buffering.
        /// </summary>
        public static string Number_of_seconds_post_buffering => ResourceManager.GetString("Number_of_seconds_post_buffering", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Number of seconds pre buffering.
        /// </summary>
        public static string Number_of_seconds_pre_buffering => ResourceManager.GetString("Number_of_seconds_pre_buffering", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Number_of_decimals.
        /// </summary>
        public static string Numberofdecimals => ResourceManager.GetString("Numberofdecimals", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Number_of_retries.
        /// </summary>
        public static string Numberofretries => ResourceManager.GetString("Numberofretries", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Obtain IP address.
        /// </summary>
        public static string ObtainIPaddress => ResourceManager.GetString("ObtainIPaddress", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Offline viewer.
        /// </summary>
        public static string OfflineViewer => ResourceManager.GetString("OfflineViewer", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Offline viewer connection failed.
        /// </summary>
        public static string OfflineViewerConnectionFailed => ResourceManager.GetString("OfflineViewerConnectionFailed", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to  Offline viewer connection lost.
        /// </summary>
        public static string OfflineViewerConnectionLost => ResourceManager.GetString("OfflineViewerConnectionLost", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Offline viewer with limited functionality.
        /// </summary>
        public static string OfflineViewerLimitedFunctionality => ResourceManager.GetString("OfflineViewerLimitedFunctionality", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Offset.
        /// </summary>
        public static string Offset => ResourceManager.GetString("Offset", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Ok.
        /// </summary>
        public static string Ok => ResourceManager.GetString("Ok", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to OK.
        /// </summary>
        public static string OKresetallPINs => ResourceManager.GetString("OKresetallPINs", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Old pin.
        /// </summary>
        public static string Oldpin => ResourceManager.GetString("Oldpin", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Old pin invalid.
        /// </summary>
        public static string Oldpininvalid => ResourceManager.GetString("Oldpininvalid", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to OnDemand.
        /// </summary>
        public static string OnDemand => ResourceManager.GetString("OnDemand", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to OnlyErrors.
        /// </summary>
        public static string OnlyErrors => ResourceManager.GetString("OnlyErrors", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to On sample.
        /// </summary>
        public static string OnSample => ResourceManager.GetString("OnSample", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to On status change.
        /// </summary>
        public static string Onstatuschange => ResourceManager.GetString("Onstatuschange", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Open.
        /// </summary>
        public static string Open => ResourceManager.GetString("Open", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Open channel detection threshold.
        /// </summary>
        public static string Open_channel_detection_threshold => ResourceManager.GetString("Open_channel_detection_threshold", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Operational.
        /// </summary>
        public static string Operational => ResourceManager.GetString("Operational", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Operation mode.
        /// </summary>
        public static string OperationMode => ResourceManager.GetString("OperationMode", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Options.
        /// </summary>
        public static string Options => ResourceManager.GetString("Options", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to OR.
        /// </summary>
        public static string OrBoolCondition => ResourceManager.GetString("OrBoolCondition", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Out.
        /// </summary>
        public static string Out => ResourceManager.GetString("Out", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Output.
        /// </summary>
        public static string Output => ResourceManager.GetString("Output", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Overflow detected.
        /// </summary>
        public static string Overflowdetected => ResourceManager.GetString("Overflowdetected", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to A file with the same name already exists. Want to overwrite?.
        /// </summary>
        public static string OverwriteFileMessage => ResourceManager.GetString("OverwriteFileMessage", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to {0} file already exists.
        /// </summary>
        public static string OverwriteFileTitle => ResourceManager.GetString("OverwriteFileTitle", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Oxygen.
        /// </summary>
        public static string Oxygen => ResourceManager.GetString("Oxygen", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Oxygen configuration.
        /// </summary>
        public static string Oxygenconfiguration => ResourceManager.GetString("Oxygenconfiguration", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Parameter name.
        /// </summary>
        public static string Parametername => ResourceManager.GetString("Parametername", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Parameters..
        /// </summary>
        public static string Parameters => ResourceManager.GetString("Parameters", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Parameters list.
        /// </summary>
        public static string Parameterslist => ResourceManager.GetString("Parameterslist", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Parameter value.
        /// </summary>
        public static string Parametervalue => ResourceManager.GetString("Parametervalue", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Parity.
        /// </summary>
        public static string Parity => ResourceManager.GetString("Parity", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Pass.
        /// </summary>
        public static string Pass => ResourceManager.GetString("Pass", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Pending changes.
        /// </summary>
        public static string Pendingchanges => ResourceManager.GetString("Pendingchanges", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to There are validation errors. You cannot save them..
        /// </summary>
        public static string PendingChangesValidationErrors => ResourceManager.GetString("PendingChangesValidationErrors", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Perform wireless recover.
        /// </summary>
        public static string PerformWirelessRecover => ResourceManager.GetString("PerformWirelessRecover", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Perform wireless update.
        /// </summary>
        public static string PerformWirelessUpdate => ResourceManager.GetString("PerformWirelessUpdate", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Ping.
        /// </summary>
        public static string Ping => ResourceManager.GetString("Ping", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Ping to server.
        /// </summary>
        public static string PingToServer => ResourceManager.GetString("PingToServer", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Pin codes reset with success.
        /// </summary>
        public static string Pinsresetwithsuccess => ResourceManager.GetString("Pinsresetwithsuccess", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Place.
        /// </summary>
        public static string Place => ResourceManager.GetString("Place", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Place.
        /// </summary>
        public static string Place1 => ResourceManager.GetString("Place1", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Place....
        /// </summary>
        public static string Place2 => ResourceManager.GetString("Place2", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Place id.
        /// </summary>
        public static string Placeid => ResourceManager.GetString("Placeid", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Place ID:.
        /// </summary>
        public static string PlaceIdBlock => ResourceManager.GetString("PlaceIdBlock", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Place name.
        /// </summary>
        public static string Placename => ResourceManager.GetString("Placename", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Please enter your PIN code.
        /// </summary>
        public static string PleaseenteryourPINcode => ResourceManager.GetString("PleaseenteryourPINcode", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Please reload it in time.
        /// </summary>
        public static string Pleasereloaditintime => ResourceManager.GetString("Pleasereloaditintime", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Port.
        /// </summary>
        public static string Port => ResourceManager.GetString("Port", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Positive.
        /// </summary>
        public static string Positive => ResourceManager.GetString("Positive", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Positive Sign Character.
        /// </summary>
        public static string Positivesigncharacter => ResourceManager.GetString("Positivesigncharacter", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Post character.
        /// </summary>
        public static string Postcharacter => ResourceManager.GetString("Postcharacter", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Pow.
        /// </summary>
        public static string Pow => ResourceManager.GetString("Pow", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Pre character.
        /// </summary>
        public static string Precharacter => ResourceManager.GetString("Precharacter", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Precision.
        /// </summary>
        public static string Precision => ResourceManager.GetString("Precision", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Preset.
        /// </summary>
        public static string Preset => ResourceManager.GetString("Preset", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Preset name.
        /// </summary>
        public static string PresetName => ResourceManager.GetString("PresetName", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Preset with same name already exists!.
        /// </summary>
        public static string PresetNameAlreadyExists => ResourceManager.GetString("PresetNameAlreadyExists", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Preset name cannot be empty.
        /// </summary>
        public static string PresetNameCannotBeEmpty => ResourceManager.GetString("PresetNameCannotBeEmpty", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Presets.
        /// </summary>
        public static string Presets => ResourceManager.GetString("Presets", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Preview.
        /// </summary>
        public static string Preview => ResourceManager.GetString("Preview", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Previous.
        /// </summary>
        public static string Previous => ResourceManager.GetString("Previous", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary axis thickness.
        /// </summary>
        public static string Primary_axis_thickness => ResourceManager.GetString("Primary_axis_thickness", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel color.
        /// </summary>
        public static string Primary_channel_color => ResourceManager.GetString("Primary_channel_color", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel display name.
        /// </summary>
        public static string Primary_channel_display_name => ResourceManager.GetString("Primary_channel_display_name", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel evaluation delay.
        /// </summary>
        public static string Primary_channel_evaluation_delay => ResourceManager.GetString("Primary_channel_evaluation_delay", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel evaluation type.
        /// </summary>
        public static string Primary_channel_evaluation_type => ResourceManager.GetString("Primary_channel_evaluation_type", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel maximum axis value.
        /// </summary>
        public static string Primary_channel_maximum_axis_value => ResourceManager.GetString("Primary_channel_maximum_axis_value", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel maximum threshold.
        /// </summary>
        public static string Primary_channel_maximum_threshold => ResourceManager.GetString("Primary_channel_maximum_threshold", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel minimum threshold.
        /// </summary>
        public static string Primary_channel_miminum_threshold => ResourceManager.GetString("Primary_channel_miminum_threshold", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel minimum axis value.
        /// </summary>
        public static string Primary_channel_minimum_axis_value => ResourceManager.GetString("Primary_channel_minimum_axis_value", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel observer debounce time.
        /// </summary>
        public static string Primary_channel_observer_debounce_time => ResourceManager.GetString("Primary_channel_observer_debounce_time", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel start detect debounce.
        /// </summary>
        public static string Primary_channel_start_detect_debounce => ResourceManager.GetString("Primary_channel_start_detect_debounce", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel unit.
        /// </summary>
        public static string Primary_channel_unit => ResourceManager.GetString("Primary_channel_unit", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel window height quality four.
        /// </summary>
        public static string Primary_channel_window_height_quality_four => ResourceManager.GetString("Primary_channel_window_height_quality_four", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel window height quality one.
        /// </summary>
        public static string Primary_channel_window_height_quality_one => ResourceManager.GetString("Primary_channel_window_height_quality_one", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel window height quality three.
        /// </summary>
        public static string Primary_channel_window_height_quality_three => ResourceManager.GetString("Primary_channel_window_height_quality_three", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel window height quality two.
        /// </summary>
        public static string Primary_channel_window_height_quality_two => ResourceManager.GetString("Primary_channel_window_height_quality_two", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel window length quality four.
        /// </summary>
        public static string Primary_channel_window_length_quality_four => ResourceManager.GetString("Primary_channel_window_length_quality_four", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel window length quality one.
        /// </summary>
        public static string Primary_channel_window_length_quality_one => ResourceManager.GetString("Primary_channel_window_length_quality_one", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel window length quality three.
        /// </summary>
        public static string Primary_channel_window_length_quality_three => ResourceManager.GetString("Primary_channel_window_length_quality_three", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary channel window length quality two.
        /// </summary>
        public static string Primary_channel_window_length_quality_two => ResourceManager.GetString("Primary_channel_window_length_quality_two", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Primary axis.
        /// </summary>
        public static string Primaryaxis => ResourceManager.GetString("Primaryaxis", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Probe detection debounce time.
        /// </summary>
        public static string Probe_detection_de_bounce_time => ResourceManager.GetString("Probe_detection_de_bounce_time", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Probe name.
        /// </summary>
        public static string ProbeName => ResourceManager.GetString("ProbeName", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Probe recognition failed.
        /// </summary>
        public static string ProbeRecognitionFailed => ResourceManager.GetString("ProbeRecognitionFailed", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Probe type.
        /// </summary>
        public static string Probetype => ResourceManager.GetString("Probetype", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Probe type:.
        /// </summary>
        public static string ProbeTypeBlock => ResourceManager.GetString("ProbeTypeBlock", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Profibus output.
        /// </summary>
        public static string Profibusoutput => ResourceManager.GetString("Profibusoutput", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Profibus output communication.
        /// </summary>
        public static string Profibusoutputcommunication => ResourceManager.GetString("Profibusoutputcommunication", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Profibus settings.
        /// </summary>
        public static string Profibussettings => ResourceManager.GetString("Profibussettings", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to ProfinetOutput.
        /// </summary>
        public static string Profinetoutput => ResourceManager.GetString("Profinetoutput", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to ProfinetOutputCommunication.
        /// </summary>
        public static string Profinetoutputcommunication => ResourceManager.GetString("Profinetoutputcommunication", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to ProfinetSettings.
        /// </summary>
        public static string Profinetsettings => ResourceManager.GetString("Profinetsettings", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Progress.
        /// </summary>
        public static string Progress => ResourceManager.GetString("Progress", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to ProgressTooltip.
        /// </summary>
        public static string ProgressTooltip => ResourceManager.GetString("ProgressTooltip", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Properties.
        /// </summary>
        public static string Properties => ResourceManager.GetString("Properties", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Property editor.
        /// </summary>
        public static string Propertyeditor => ResourceManager.GetString("Propertyeditor", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Proportional time is allowed.
        /// </summary>
        public static string Proportional_time_is_allowed => ResourceManager.GetString("Proportional_time_is_allowed", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Proportional temperature maximum time.
        /// </summary>
        public static string ProportionalTempMaxTime => ResourceManager.GetString("ProportionalTempMaxTime", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Proportional temperature maximum value.
        /// </summary>
        public static string ProportionalTempMaxValue => ResourceManager.GetString("ProportionalTempMaxValue", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Proportional temperature minimum time.
        /// </summary>
        public static string ProportionalTempMinTime => ResourceManager.GetString("ProportionalTempMinTime", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Proportional temperature minimum value.
        /// </summary>
        public static string ProportionalTempMinValue => ResourceManager.GetString("ProportionalTempMinValue", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Protocol.
        /// </summary>
        public static string Protocol => ResourceManager.GetString("Protocol", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Quality 2.
        /// </summary>
        public static string Quality2 => ResourceManager.GetString("Quality2", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Quality 2 Lenght.
        /// </summary>
        public static string Quality2Lenght => ResourceManager.GetString("Quality2Lenght", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Quality 2 Length.
        /// </summary>
        public static string Quality2Length => ResourceManager.GetString("Quality2Length", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Quality 3.
        /// </summary>
        public static string Quality3 => ResourceManager.GetString("Quality3", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Quality 3 Lenght.
        /// </summary>
        public static string Quality3Lenght => ResourceManager.GetString("Quality3Lenght", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Quality 3 Length.
        /// </summary>
        public static string Quality3Length => ResourceManager.GetString("Quality3Length", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Quality 4.
        /// </summary>
        public static string Quality4 => ResourceManager.GetString("Quality4", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Quality 4 Lenght.
        /// </summary>
        public static string Quality4Lenght => ResourceManager.GetString("Quality4Lenght", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Quality 4 Length.
        /// </summary>
        public static string Quality4Length => ResourceManager.GetString("Quality4Length", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Qube Online.
        /// </summary>
        public static string QubeOnline => ResourceManager.GetString("QubeOnline", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to 50 ΚΩ probe identifier resistance detection lower limit.
        /// </summary>
        public static string R50K_probe_identifier_resistance_detection_lower_limit => ResourceManager.GetString("R50K_probe_identifier_resistance_detection_lower_limit", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to 50 ΚΩ probe identifier resistance detection upper limit.
        /// </summary>
        public static string R50K_probe_identifier_resistance_detection_upper_limit => ResourceManager.GetString("R50K_probe_identifier_resistance_detection_upper_limit", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Range can be modified via Settings.
        /// </summary>
        public static string rangecanbemodifiedviaSettings => ResourceManager.GetString("rangecanbemodifiedviaSettings", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to RCh0.
        /// </summary>
        public static string RCh0 => ResourceManager.GetString("RCh0", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to RCh1.
        /// </summary>
        public static string RCh1 => ResourceManager.GetString("RCh1", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Read.
        /// </summary>
        public static string Read => ResourceManager.GetString("Read", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Reading file....
        /// </summary>
        public static string ReadingFile => ResourceManager.GetString("ReadingFile", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Reboot.
        /// </summary>
        public static string Reboot => ResourceManager.GetString("Reboot", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Rebooting the machine will abruptly end any measurements in progress, are you sure you want to reboot?.
        /// </summary>
        public static string Rebootingthemachinewillabruptanymeasurementsinprogressareyousureyouwanttoreboot => ResourceManager.GetString("Rebootingthemachinewillabruptanymeasurementsinprogressareyousureyouwanttoreboot", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Reboot instrument.
        /// </summary>
        public static string RebootInstrument => ResourceManager.GetString("RebootInstrument", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Reboot prompt.
        /// </summary>
        public static string Rebootprompt => ResourceManager.GetString("Rebootprompt", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Received data.
        /// </summary>
        public static string ReceivedData => ResourceManager.GetString("ReceivedData", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Recover module.
        /// </summary>
        public static string RecoverModule => ResourceManager.GetString("RecoverModule", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Red.
        /// </summary>
        public static string Red => ResourceManager.GetString("Red", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Red lamp time.
        /// </summary>
        public static string Red_lamp_time => ResourceManager.GetString("Red_lamp_time", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Regional settings.
        /// </summary>
        public static string RegionalSettings => ResourceManager.GetString("RegionalSettings", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Regional setting can be modified in WINDOWS_general Control Panel..
        /// </summary>
        public static string RegionalSettingsInfoComment => ResourceManager.GetString("RegionalSettingsInfoComment", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Register.
        /// </summary>
        public static string Register => ResourceManager.GetString("Register", resourceCulture);


        public static string RelationValidation => ResourceManager.GetString("RelationValidation", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Remote connection.
        /// </summary>
        public static string RemoteConnection => ResourceManager.GetString("RemoteConnection", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Remote DB.
        /// </summary>
        public static string RemoteDB => ResourceManager.GetString("RemoteDB", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Remote display setup.
        /// </summary>
        public static string RemoteDisplaySetup => ResourceManager.GetString("RemoteDisplaySetup", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Remote instrument connection.
        /// </summary>
        public static string Remoteinstrumentconnection => ResourceManager.GetString("Remoteinstrumentconnection", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Not all measurements were removed successfully.
        /// </summary>
        public static string RemoveMeasurementsError => ResourceManager.GetString("RemoveMeasurementsError", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Result of removing measurements.
        /// </summary>
        public static string RemoveMeasurementsResultTitle => ResourceManager.GetString("RemoveMeasurementsResultTitle", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Not all settings were removed successfully.
        /// </summary>
        public static string RemoveSettingsError => ResourceManager.GetString("RemoveSettingsError", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Result of removing settings.
        /// </summary>
        public static string RemoveSettingsResultTitle => ResourceManager.GetString("RemoveSettingsResultTitle", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Required.
        /// </summary>
        public static string Required => ResourceManager.GetString("Required", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Required firmware version.
        /// </summary>
        public static string RequiredFirmwareVersion => ResourceManager.GetString("RequiredFirmwareVersion", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Reset all pins.
        /// </summary>
        public static string Resetallpins => ResourceManager.GetString("Resetallpins", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Reset data acquisition failure code. Please exit this application..
        /// </summary>
        public static string ResetDataAcquisitionFailure => ResourceManager.GetString("ResetDataAcquisitionFailure", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Reset lock.
        /// </summary>
        public static string ResetLock => ResourceManager.GetString("ResetLock", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Resistance.
        /// </summary>
        public static string Resistance => ResourceManager.GetString("Resistance", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Resistance:.
        /// </summary>
        public static string ResistanceBlock => ResourceManager.GetString("ResistanceBlock", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Resize.
        /// </summary>
        public static string Resize => ResourceManager.GetString("Resize", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Restart.
        /// </summary>
        public static string Restart => ResourceManager.GetString("Restart", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Result.
        /// </summary>
        public static string Result => ResourceManager.GetString("Result", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Result unit.
        /// </summary>
        public static string ResultUnit => ResourceManager.GetString("ResultUnit", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Retry.
        /// </summary>
        public static string Retry => ResourceManager.GetString("Retry", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Right.
        /// </summary>
        public static string Right => ResourceManager.GetString("Right", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Right Y maximum value.
        /// </summary>
        public static string RightYMaxValue => ResourceManager.GetString("RightYMaxValue", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Right Y minimum value.
        /// </summary>
        public static string RightYMinValue => ResourceManager.GetString("RightYMinValue", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Round.
        /// </summary>
        public static string Round => ResourceManager.GetString("Round", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to RSSI.
        /// </summary>
        public static string RSSI => ResourceManager.GetString("RSSI", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to RtLan IP address.
        /// </summary>
        public static string RtLanIpAddress => ResourceManager.GetString("RtLanIpAddress", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to RTS.
        /// </summary>
        public static string RTS => ResourceManager.GetString("RTS", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to RT-settings.
        /// </summary>
        public static string RTsettings => ResourceManager.GetString("RTsettings", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to s.
        /// </summary>
        public static string s => ResourceManager.GetString("s", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to 24 hours.
        /// </summary>
        public static string S24hours => ResourceManager.GetString("S24hours", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Sample:.
        /// </summary>
        public static string SampleBlock => ResourceManager.GetString("SampleBlock", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Sample index.
        /// </summary>
        public static string SampleIndexBlock => ResourceManager.GetString("SampleIndexBlock", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Sample interval.
        /// </summary>
        public static string Sampleinterval => ResourceManager.GetString("Sampleinterval", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Sample failed!.
        /// </summary>
        public static string SampleMessage1 => ResourceManager.GetString("SampleMessage1", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Please plug in a DAQ Module.
        /// </summary>
        public static string SampleMessage2 => ResourceManager.GetString("SampleMessage2", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Samples:.
        /// </summary>
        public static string SamplesBlock => ResourceManager.GetString("SamplesBlock", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Save.
        /// </summary>
        public static string Save => ResourceManager.GetString("Save", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Save database.
        /// </summary>
        public static string SaveDatabase => ResourceManager.GetString("SaveDatabase", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Save log files.
        /// </summary>
        public static string SaveLogFiles => ResourceManager.GetString("SaveLogFiles", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Save log files and database.
        /// </summary>
        public static string Savelogfilesanddatabase => ResourceManager.GetString("Savelogfilesanddatabase", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Save pending changes.
        /// </summary>
        public static string Savependingchanges => ResourceManager.GetString("Savependingchanges", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Save method.
        /// </summary>
        public static string SaveSettingsModeTitle => ResourceManager.GetString("SaveSettingsModeTitle", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Save method version.
        /// </summary>
        public static string SaveSettingsVersion => ResourceManager.GetString("SaveSettingsVersion", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Save to hardware.
        /// </summary>
        public static string Savetohardware => ResourceManager.GetString("Savetohardware", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Saving settings....
        /// </summary>
        public static string Savingsettings => ResourceManager.GetString("Savingsettings", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Battery.
        /// </summary>
        public static string SB_Battery => ResourceManager.GetString("SB_Battery", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Scan.
        /// </summary>
        public static string Scan => ResourceManager.GetString("Scan", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Scan for awake modules.
        /// </summary>
        public static string ScanForAwakeModules => ResourceManager.GetString("ScanForAwakeModules", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Scan for instruments.
        /// </summary>
        public static string Scanforinstruments => ResourceManager.GetString("Scanforinstruments", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Scan instrument.
        /// </summary>
        public static string ScanInstrument => ResourceManager.GetString("ScanInstrument", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Please wait, scanning instrument...
        ///            .
        /// </summary>
        public static string ScanningInstrument => ResourceManager.GetString("ScanningInstrument", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Scoreboards.
        /// </summary>
        public static string Scoreboards => ResourceManager.GetString("Scoreboards", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Screen display configuration.
        /// </summary>
        public static string Screendisplayconfiguration => ResourceManager.GetString("Screendisplayconfiguration", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Search.
        /// </summary>
        public static string Search => ResourceManager.GetString("Search", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Searching services....
        /// </summary>
        public static string Searchingservices => ResourceManager.GetString("Searchingservices", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Search results.
        /// </summary>
        public static string Searchresults => ResourceManager.GetString("Searchresults", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Search time.
        /// </summary>
        public static string SearchTime => ResourceManager.GetString("SearchTime", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Search window.
        /// </summary>
        public static string SearchWindow => ResourceManager.GetString("SearchWindow", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Secondary axis thickness.
        /// </summary>
        public static string Secondary_axis_thickness => ResourceManager.GetString("Secondary_axis_thickness", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Secondary channel color.
        /// </summary>
        public static string Secondary_channel_color => ResourceManager.GetString("Secondary_channel_color", resourceCulture);


        /// <summary>
        ///     Looks up a localized string similar to Secondary channel display name.
        /// </summary>
        public static string Secondary_channel_display_name => ResourceManager.GetString("Secondary_channel_display_name", resourceCulture);
    }
}
