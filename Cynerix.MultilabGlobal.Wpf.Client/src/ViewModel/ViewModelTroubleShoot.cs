/*
 * Backs the troubleshooting view. It holds a ModelTroubleShoot with a per-place sample log
 * dictionary and a level 2 log, and exposes three commands. The log command branches on LogMode:
 * in log mode it resets the dictionary to one empty list per place and zeroes LogCount; otherwise
 * it opens the log window if anything was counted. The two export commands ask for a file through
 * a save dialog and a confirmation. They then write either the sample logs as XML or the level 2
 * log as text, and show a prompt if writing fails.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Telegrams;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Export;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.iM2.Localization;
using Cynerix.iM2.WPF.FileFolderDialog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTroubleShoot : ViewModelBase
    {
        /// <summary>
        /// These commands are built on first access and are always executable.
        /// </summary>
        private ICommand _commandLog;
        private ICommand _commandExportXml;
        private ICommand _commandExportLevel2Log;

        /// <summary>
        /// Gets the command export XML.
        /// </summary>
        /// <value>
        /// The command export XML.
        /// </value>
        public ICommand CommandExportXml
        {
            get
            {
                if (_commandExportXml == null)
                {
                    _commandExportXml = new RelayCommand<object>(
                        o =>
                        {
                            // The command parameter is passed through unchanged and must be the
                            // per-place sample log dictionary.
                            ExportXml(o);
                        },
                        (o) =>
                        {
                            return true;
                        });
                }
                return _commandExportXml;
            }
        }

        public ICommand CommandExportLevel2Log
        {
            get
            {
                if (_commandExportLevel2Log == null)
                {
                    _commandExportLevel2Log = new RelayCommand<object>(
                        o =>
                        {
                            SaveLevel2Log();
                        },
                        (o) =>
                        {
                            return true;
                        });
                }
                return _commandExportLevel2Log;
            }
        }

        public ICommand CommandLog
        {
            get
            {
                if (_commandLog == null)
                {
                    _commandLog = new RelayCommand<object>(
                        o =>
                        {
                            Log(o);
                        },
                        (o) =>
                        {
                            return true;
                        });
                }
                return _commandLog;
            }
        }

        public ModelTroubleShoot ModelTroubleShoot { get; set; }

        /// <summary>
        /// Creates the model first, because InitializeLogDictionary writes into its
        /// SampleLogDictionary.
        /// </summary>
        protected override void InitializeViewModel()
        {
            ModelTroubleShoot = new ModelTroubleShoot();
            InitializeLogDictionary();
        }

        private void Log(Object param)
        {
            if (ModelTroubleShoot.LogMode)
            {
                // Clearing comes first, so InitializeLogDictionary starts from an empty dictionary
                // and adds each place exactly once.
                ModelTroubleShoot.SampleLogDictionary.Clear();
                InitializeLogDictionary();
                ModelTroubleShoot.LogCount = 0;
            }
            else
            {
                // The log window opens only when LogCount is above zero. It gets this view model
                // and is shown modally over the main window.
                if (ModelTroubleShoot.LogCount > 0)
                {
                    TroubleShootLog troubleShootLog = new TroubleShootLog(this);
                    troubleShootLog.Owner = App.Current.MainWindow;
                    troubleShootLog.ShowDialog();
                }
            }
        }

        private void ExportXml(Object param)
        {
            if (param != null)
            {
                // The direct cast means any parameter other than a SerializableDictionary<Places,
                // List<SampleLog>> throws. A null parameter makes the export do nothing.
                SerializableDictionary<Places, List<SampleLog>> sld = (SerializableDictionary<Places, List<SampleLog>>)param;
                // The dictionary is flattened into one TroubleShootExport per place. Each entry
                // has the enum key as its name text and the place's sample list, and the list's
                // runtime type configures the XmlSerializer.
                List<TroubleShootExport> _listToExport = new List<TroubleShootExport>(sld.Count);
                foreach(KeyValuePair<Places, List<SampleLog>> entry in sld)
                {
                    _listToExport.Add(new TroubleShootExport() { Place = entry.Key.ToString(), SampleLogValueList = entry.Value });
                }

                var fileNameBuilder = new FileNameBuilder(FileNameBuilder.Default, "xml");
                var getFilter = WPFUtils.GetSaveDialog(new Dictionary<string, string> { { "xml", LocalizationManager.GetTranslatedText("xmlFiles") } }, fileNameBuilder);
                getFilter.Owner = App.Current.MainWindow;
                getFilter.ShowDialog();
                // The file is written only when the dialog returned true and the user confirmed
                // the path. DialogResult is a nullable bool, so null counts as no.
                if (getFilter.DialogResult == true && WPFUtils.RequestSaveConfirmation(getFilter.SelectedPath))
                {
                    try
                    {
                        // FileMode.Create overwrites an existing file. Any exception while opening
                        // or serializing shows the file save prompt instead of propagating.
                        Stream fs = new FileStream(getFilter.SelectedPath, FileMode.Create);
                        XmlSerializer serializer = new XmlSerializer(_listToExport.GetType());
                        serializer.Serialize(fs, _listToExport);
                        fs.Close();
                    }
                    catch (Exception)
                    {
                        PromptHelper.PromptFileSaveException();
                    } 
                }
            }
        }

        private void SaveLevel2Log()
        {
            // Follows the same dialog and confirmation flow as the XML export, but with a txt
            // filter.
            var fileNameBuilder = new FileNameBuilder(FileNameBuilder.Default, "txt");
            var getFilter = WPFUtils.GetSaveDialog(new Dictionary<string, string> { { "txt", LocalizationManager.GetTranslatedText("textfiles") } }, fileNameBuilder);
            getFilter.Owner = App.Current.MainWindow;
            getFilter.ShowDialog();
            if (getFilter.DialogResult == true && WPFUtils.RequestSaveConfirmation(getFilter.SelectedPath))
            {
                try
                {
                    StreamWriter file = new StreamWriter(new FileStream(getFilter.SelectedPath, FileMode.Create));

                    // GetWritableString receives a new list built from the model's level 2 log,
                    // and its whole result is written in one call.
                    file.Write(Level2Log.GetWritableString(ModelTroubleShoot.Level2Log.ToList()));

                    file.Flush();
                    file.Close();
                    file.Dispose();
                }
                catch (Exception)
                {
                    PromptHelper.PromptFileSaveException();
                }
            }
        }

        /// <summary>
        /// Initializes the log dictionary.
        /// </summary>
        private void InitializeLogDictionary()
        {
            // One empty list is added for each place returned by ModelPlace.GetPlaces, keyed by
            // that place.
            foreach (Places p in ModelPlace.GetPlaces())
                ModelTroubleShoot.SampleLogDictionary.Add(p, new List<SampleLog>());
        }
    }
}
