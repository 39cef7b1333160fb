/*
 * A WPF dialog window that lets the user pick a file to open, a file name to save, or a folder,
 * depending on DialogMode. The window is its own DataContext. The drive list comes from DriveInfo
 * filtered by DriveEntryFilter, and choosing a drive or folder reloads FoldersAndFiles through
 * RefreshFoldersAndFiles. The Open, Save and Cancel commands all end in CloseWindow, which stores
 * DialogResult and posts Close to the captured SynchronizationContext. On Loaded it starts WMI
 * watchers for USB and CD-ROM changes, which rebuild the drive list on the UI context, plus an
 * optional countdown that closes the dialog with false at zero. Both are torn down on Closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Cynerix.iM2.Localization;
using Cynerix.iM2.WPF.FileFolderDialog.Classes;
using Cynerix.iM2.WPF.FileFolderDialog.CustomControls;
using Cynerix.iM2.WPF.FileFolderDialog.Enums;
using Cynerix.iM2.WPF.FileFolderDialog.Validation;
using Cynerix.iM2.WPF.FileFolderDialog.Wrapper;

namespace Cynerix.iM2.WPF.FileFolderDialog
{
    /// <summary>
    ///   Interaction logic for WindowGeneralOpenSaveFileFolder.xaml
    /// </summary>
    public partial class WindowGeneralOpenSaveFileFolder : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Milliseconds. It serves as the countdown timer interval and as the WMI polling interval
        /// (WithinInterval), so TimeOut counts down roughly once per second.
        /// </summary>
        private const int POLLING_DELAY = 1000;

        /// <summary>
        /// The setter moves the CollectionChanged subscription to the new collection, so any change
        /// inside the current drive collection re-raises PropertyChanged("Drives").
        /// </summary>
        private VirtualizedCollection<DriveInfoWrapper> _drives;
        private VirtualizedCollection<FolderChildWrapper> _foldersAndFiles;
        /// <summary>
        /// Captured at construction so work from the WMI and timer threads can be posted back
        /// through ExecuteInUI.
        /// </summary>
        private SynchronizationContext _context;
        private WqlEventQuery _wqlEventQueryWin32_USBControllerDevice;
        private WqlEventQuery _wqlEventQueryWin32_CDROMDrive;
        private ManagementEventWatcher _managementEventWatcherWin32_USBControllerDevice;
        private ManagementEventWatcher _managementEventWatcherWin32_CDROMDrive;
        /// <summary>
        /// Never null after construction: InitializeFilters passes null to the setter, which
        /// substitutes an accept-all predicate.
        /// </summary>
        private Predicate<DriveInfo> _driveEntryFilter;
        /// <summary>
        /// Holds the wrapped predicate built by the FolderChildEntryFilter setter, not the caller's
        /// predicate itself.
        /// </summary>
        private Predicate<FolderChildWrapper> _folderChildEntryFilter;
        private DialogMode _dialogMode;
        private DriveInfoWrapper _selectedDrive;
        private FolderChildWrapper _selectedFolderChild;
        private string _currentFolder;
        /// <summary>
        /// Created only when a positive timeout was given. Each Elapsed tick decrements TimeOut.
        /// </summary>
        private System.Timers.Timer _timer;
        private int _timeOut;
        private bool _showTimeOut;
        private int _initialTimeOut;
        private ICommand _openCommand;
        private ICommand _saveCommand;
        private ICommand _cancelCommand;
        private string _selectedPath;
        private ExtensionFilterWrapper _selectedExtensionFilter;
        private string _fileName;
        /// <summary>
        /// Running count fed by Validation_Error: Added increments it and any other action
        /// decrements it.
        /// </summary>
        private int _numberOfValidationErrors;
        private bool _hasValidationErrors;
        /// <summary>
        /// Filled by AddExtensionFilter or AddExtensionFilters. If it is still empty at Loaded, a
        /// single "*" all-files entry is added.
        /// </summary>
        private List<ExtensionFilterWrapper> _extensionFilters = new List<ExtensionFilterWrapper>();

        /// <summary>
        /// DataContext is set to the window itself, so the XAML bindings resolve against these
        /// properties. The context and the default filters exist before Loaded runs.
        /// </summary>
        public WindowGeneralOpenSaveFileFolder()
        {
            InitializeComponent();
            DataContext = this;
            InitializeContext();
            InitializeFilters();
        }

        /// <summary>
        /// Chains to the default constructor first, so bindings, context and filters are ready
        /// before the countdown fields are set. The MouseMove subscription lets user activity
        /// restart the countdown through ResetTimeOut.
        /// </summary>
        public WindowGeneralOpenSaveFileFolder(int timeOut, bool showTimeOut = true)
            : this()
        {
            // _initialTimeOut keeps the starting value so mouse movement can restore it. A value of
            // 0 or less creates no countdown timer and disables reset.
            _initialTimeOut = _timeOut = timeOut;
            _showTimeOut = showTimeOut;
            MouseMove += Window_MouseMove;
        }

        public ExtensionFilterWrapper SelectedExtensionFilter
        {
            get { return _selectedExtensionFilter; }
            set
            {
                // Changing the filter only notifies here. The listing is reloaded by
                // ComboBoxFileTypes_SelectionChanged.
                if (_selectedExtensionFilter != value)
                {
                    _selectedExtensionFilter = value;
                    OnPropertyChanged("SelectedExtensionFilter");
                }
            }
        }

        /// <summary>
        /// A plain List: Add and Clear through the helper methods raise no notification, and only
        /// replacing the whole list does.
        /// </summary>
        public List<ExtensionFilterWrapper> ExtensionFilters
        {
            get { return _extensionFilters; }
            set
            {
                if (_extensionFilters != value)
                {
                    _extensionFilters = value;
                    OnPropertyChanged("ExtensionFilters");
                }
            }
        }

        public ICommand OpenCommand
        {
            get
            {
                // Created lazily on first access and cached, so the bindings and the double-click
                // handler use one instance. Its parameter is expected to be the folder path
                // string.
                if (_openCommand == null)
                {
                    _openCommand = new FileFolderRelayCommand<object>(o => Open(o), o => CanOpen());
                }
                return _openCommand;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new FileFolderRelayCommand<object>(o => Save(o), o => CanSave());
                }
                return _saveCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new FileFolderRelayCommand<object>(o => Cancel(o), o => CanCancel());
                }
                return _cancelCommand;
            }
        }

        public string SelectedPath
        {
            get { return _selectedPath; }
            set
            {
                if (_selectedPath != value)
                {
                    _selectedPath = value;
                    OnPropertyChanged("SelectedPath");
                }
            }
        }

        /// <summary>
        /// Hides Window.DialogResult. CloseWindow writes here instead of the base property, which
        /// WPF only accepts while the window is shown with ShowDialog, and the caller reads the
        /// outcome here.
        /// </summary>
        public new bool? DialogResult { get; private set; }

        public int TimeOut
        {
            get { return _timeOut; }
            // Raises PropertyChanged on every write, even for an equal value, so the countdown
            // display refreshes on each tick and on reset.
            private set
            {
                _timeOut = value;
                OnPropertyChanged("TimeOut");
            }
        }

        public bool ShowTimeOut
        {
            get { return _showTimeOut; }
            private set
            {
                _showTimeOut = value;
                OnPropertyChanged("ShowTimeOut");
            }
        }

        public string CurrentFolder
        {
            get { return _currentFolder; }
            set
            {
                if (_currentFolder != value)
                {
                    _currentFolder = value;
                    // Writes the text box directly and always with exactly one trailing backslash.
                    // For example, "C:\Data" and "C:\Data\\" both show as "C:\Data\", and null
                    // shows as "\".
                    TextBoxCurrentFolder.Text = (value ?? string.Empty).TrimEnd('\\') + "\\";
                    OnPropertyChanged("CurrentFolder");
                }
            }
        }

        public FolderChildWrapper SelectedFolderChild
        {
            get { return _selectedFolderChild; }
            set
            {
                if (_selectedFolderChild != value)
                {
                    _selectedFolderChild = value;
                    OnPropertyChanged("SelectedFolderChild");
                }
                // This runs outside the equality check, so assigning the same file again still
                // rewrites tbCurrentFileName.Text. In OpenFolder mode, and for Folder or Parent
                // entries, the file-name box keeps its text.
                if (DialogMode != DialogMode.OpenFolder && _selectedFolderChild != null && _selectedFolderChild.FolderChildType == FolderChildType.File)
                {
                    tbCurrentFileName.Text = _selectedFolderChild.DisplayPath;
                }
            }
        }

        public DriveInfoWrapper SelectedDrive
        {
            get { return _selectedDrive; }
            set
            {
                if (_selectedDrive != value)
                {
                    _selectedDrive = value;
                    OnPropertyChanged("SelectedDrive");
                }
            }
        }

        public DialogMode DialogMode
        {
            get { return _dialogMode; }
            set
            {
                if (_dialogMode != value)
                {
                    _dialogMode = value;
                    OnPropertyChanged("DialogMode");
                }
            }
        }

        public VirtualizedCollection<FolderChildWrapper> FoldersAndFiles
        {
            get { return _foldersAndFiles; }
            set
            {
                if (_foldersAndFiles != value)
                {
                    _foldersAndFiles = value;
                    OnPropertyChanged("FoldersAndFiles");
                }
            }
        }

        public Predicate<DriveInfo> DriveEntryFilter
        {
            get { return _driveEntryFilter; }
            set
            {
                // Null restores an accept-all predicate, so GetDrives can call the filter without
                // a null check.
                if (value == null)
                {
                    value = entry => true;
                }
                _driveEntryFilter = value;
                OnPropertyChanged("DriveEntryFilter");
            }
        }

        public Predicate<FolderChildWrapper> FolderChildEntryFilter
        {
            get { return _folderChildEntryFilter; }
            set
            {
                if (value == null)
                {
                    value = entry => true;
                }
                // DialogMode is read each time the filter runs, not when it is set, so a later
                // mode change still applies. Example: in OpenFolder mode a File entry fails the
                // first clause, and the caller's predicate is never called for it.
                _folderChildEntryFilter = entry => (entry.FolderChildType != FolderChildType.File || DialogMode != DialogMode.OpenFolder) && value(entry);
                OnPropertyChanged("FolderChildEntryFilter");
            }
        }

        public VirtualizedCollection<DriveInfoWrapper> Drives
        {
            get { return _drives; }
            set
            {
                if (value != _drives)
                {
                    // Unhooking the old collection first means a replaced drive list no longer
                    // raises notifications through this window.
                    if (_drives != null)
                    {
                        _drives.CollectionChanged -= _drives_CollectionChanged;
                    }
                    _drives = value;
                    if (_drives != null)
                    {
                        _drives.CollectionChanged += _drives_CollectionChanged;
                    }
                    OnPropertyChanged("Drives");
                }
            }
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        /// <summary>
        /// Set by Validation_Error. While true, clicking a grid row copies that row's path into the
        /// folder box (see the PreviewMouseDown handler).
        /// </summary>
        public bool HasValidationErrors
        {
            get { return _hasValidationErrors; }
            set
            {
                _hasValidationErrors = value;
                OnPropertyChanged("HasValidationErrors");
            }
        }

        private void Open(object o)
        {
            // Only a string parameter does anything. A null or non-string parameter is ignored and
            // the window stays open.
            if (o != null && o is string)
            {
                OpenSavePath((string)o);
            }
        }

        private void Save(object o)
        {
            if (o != null && o is string)
            {
                OpenSavePath((string)o);
            }
        }

        /// <summary>
        /// Builds the result from the folder path plus a trailing backslash and the trimmed
        /// FileName. The selected extension is appended unless the name already ends with it,
        /// compared case-insensitively. Example: path "C:\Docs", FileName " report " and filter
        /// "TXT" give "C:\Docs\report.txt", while FileName "Report.TXT" stays as it is. A "*"
        /// filter or a null extension adds nothing.
        /// </summary>
        private void OpenSavePath(string path)
        {
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }
            string fileName = (FileName ?? string.Empty).Trim();
            if (SelectedExtensionFilter != null && SelectedExtensionFilter.Extension != null && SelectedExtensionFilter.Extension != "*")
            {
                string extension = SelectedExtensionFilter.Extension.ToLowerInvariant();
                if (!fileName.ToLowerInvariant().EndsWith("." + extension))
                {
                    fileName = fileName + "." + extension;
                }
            }
            // Assigned before CloseWindow, so SelectedPath is set by the time the window closes
            // with true.
            SelectedPath = path + fileName;
            CloseWindow(true);
        }

        private void Cancel(object o)
        {
            CloseWindow(false);
        }

        /// <summary>
        /// Requeried by the command. Every mode needs a selected row. OpenFile then checks the two
        /// text boxes rather than the row, so a typed name counts if that file exists on disk.
        /// OpenFolder accepts only a Folder row and refuses Parent and File rows. SaveFile mode
        /// always gets false here.
        /// </summary>
        private bool CanOpen()
        {
            bool canOpen = false;
            if (SelectedFolderChild != null)
            {
                switch (DialogMode)
                {
                    case DialogMode.OpenFile:
                        string folder = TextBoxCurrentFolder.Text;
                        if (!folder.EndsWith("\\"))
                        {
                            folder += "\\";
                        }
                        string fileName = tbCurrentFileName.Text;
                        // Example: folder box "C:\Data" becomes "C:\Data\", and with name "a.txt"
                        // the existence check is on "C:\Data\a.txt".
                        canOpen = IsValidFolder(folder) && IsValidFile(fileName) && File.Exists(folder + fileName);
                        break;
                    case DialogMode.OpenFolder:
                        canOpen = SelectedFolderChild.FolderChildType == FolderChildType.Folder;
                        break;
                    default:
                        canOpen = false;
                        break;
                }
            }
            return canOpen;
        }

        /// <summary>
        /// Only SaveFile mode can save. With or without a selected row, the folder box and the
        /// file-name box must both pass validation, and the file need not exist. Unlike CanOpen,
        /// the folder text gets no trailing backslash before it is checked.
        /// </summary>
        private bool CanSave()
        {
            bool canSave = false;
            if (SelectedFolderChild != null)
            {
                if (DialogMode == DialogMode.SaveFile)
                {
                    canSave = IsValidFolder(TextBoxCurrentFolder.Text) && IsValidFile(tbCurrentFileName.Text);
                }
                else
                {
                    canSave = false;
                }
            }
            else if (DialogMode == DialogMode.SaveFile)
            {
                canSave = IsValidFolder(TextBoxCurrentFolder.Text) && IsValidFile(tbCurrentFileName.Text);
            }
            return canSave;
        }

        /// <summary>
        /// Besides ValidFolderRule, the folder must start with the name of one listed drive,
        /// compared case-insensitively. Example: with only "C:\" listed, "c:\temp\" passes and
        /// "D:\temp\" fails.
        /// </summary>
        private bool IsValidFolder(string folder)
        {
            return new ValidFolderRule().Validate(folder, null).IsValid
                && Drives.Where(drive => folder.ToLowerInvariant().StartsWith(drive.DriveName.ToLowerInvariant()) && !(folder.Length < drive.DriveName.Length)).Count() != 0;
        }

        private bool IsValidFile(string fileName)
        {
            return new ValidFileNameRule().Validate(fileName, null).IsValid;
        }

        /// <summary>
        /// Path.GetDirectoryName can throw ArgumentException for malformed paths. Returning null
        /// instead lets UpdateFoldersAndFiles fall through, because Directory.Exists(null) returns
        /// false.
        /// </summary>
        private static string GetDirectoryNameOrNull(string path)
        {
            try
            {
                return Path.GetDirectoryName(path);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private bool CanCancel()
        {
            return true;
        }

        /// <summary>
        /// Passing null makes each setter install its accept-all default, so neither predicate is
        /// null when GetDrives or RefreshFoldersAndFiles first run.
        /// </summary>
        private void InitializeFilters()
        {
            DriveEntryFilter = null;
            FolderChildEntryFilter = null;
        }

        private VirtualizedCollection<DriveInfoWrapper> GetDrives()
        {
            List<DriveInfoWrapper> returnValue = new List<DriveInfoWrapper>();
            // Drives that are not ready, such as an empty optical drive, are dropped before
            // DriveEntryFilter is called, so the filter only ever sees ready drives.
            DriveInfo.GetDrives().ToList()
                .Where(drive => drive.IsReady && DriveEntryFilter(drive))
                .ToList()
                .ForEach(drive => returnValue.Add(new DriveInfoWrapper(drive)));
            return new VirtualizedCollection<DriveInfoWrapper>(returnValue);
        }

        /// <summary>
        /// The countdown timer exists only for a positive timeout, but both WMI watchers start in
        /// every case. __InstanceOperationEvent covers the creation, deletion and modification of
        /// matching instances, and each event rebuilds the drive list.
        /// </summary>
        private void InitializeTimers(int pollingDelay)
        {
            if (_timeOut > 0)
            {
                _timer = new System.Timers.Timer();
                _timer.Enabled = true;
                _timer.Interval = pollingDelay;
                _timer.Elapsed += _timer_Elapsed;
            }

            _wqlEventQueryWin32_USBControllerDevice = new WqlEventQuery("__InstanceOperationEvent", "TargetInstance ISA 'Win32_USBControllerDevice' ");
            _wqlEventQueryWin32_USBControllerDevice.WithinInterval = TimeSpan.FromMilliseconds(pollingDelay);
            _managementEventWatcherWin32_USBControllerDevice = new ManagementEventWatcher(_wqlEventQueryWin32_USBControllerDevice);
            _managementEventWatcherWin32_USBControllerDevice.EventArrived += _managementEventWatcherWin32_USBControllerDevice_EventArrived;
            _managementEventWatcherWin32_USBControllerDevice.Start();

            _wqlEventQueryWin32_CDROMDrive = new WqlEventQuery("__InstanceOperationEvent", "TargetInstance ISA 'Win32_CDROMDrive' ");
            _wqlEventQueryWin32_CDROMDrive.WithinInterval = TimeSpan.FromMilliseconds(pollingDelay);
            _managementEventWatcherWin32_CDROMDrive = new ManagementEventWatcher(_wqlEventQueryWin32_CDROMDrive);
            _managementEventWatcherWin32_CDROMDrive.EventArrived += _managementEventWatcherWin32_CDROMDrive_EventArrived;
            _managementEventWatcherWin32_CDROMDrive.Start();
        }

        /// <summary>
        /// With no current context, a new DispatcherSynchronizationContext is created, bound to the
        /// dispatcher of the thread running the constructor.
        /// </summary>
        private void InitializeContext()
        {
            _context = SynchronizationContext.Current ?? new DispatcherSynchronizationContext();
        }

        /// <summary>
        /// Post queues the action and returns before it runs. The timer and WMI callbacks rely on
        /// this to reach UI elements from their own threads.
        /// </summary>
        private void ExecuteInUI(Action action)
        {
            _context.Post(_ => action(), null);
        }

        /// <summary>
        /// Replaces the whole collection and then selects the first drive. With no drives,
        /// SelectedDrive keeps its previous value.
        /// </summary>
        private void RefreshDrives()
        {
            Drives = GetDrives();
            if (Drives.Count > 0)
            {
                SelectedDrive = Drives[0];
            }
        }

        /// <summary>
        /// Called from WMI event threads, so the rebuild and the visual-state change are both
        /// posted to the UI context.
        /// </summary>
        private void UpdateDriveCollection()
        {
            ExecuteInUI(() =>
            {
                RefreshDrives();
                GoToDrivesCountVisualState(Drives.Count);
            });
        }

        /// <summary>
        /// Handles four cases. Null clears the grid and a File entry is ignored. A Parent entry
        /// lists the directory above its path and reselects the folder just left. Any other entry
        /// lists its own children and selects the first row.
        /// </summary>
        private void RefreshFoldersAndFiles(FolderChildWrapper parent)
        {
            if (parent == null)
            {
                FoldersAndFiles = null;
                return;
            }
            if (parent.FolderChildType == FolderChildType.File)
            {
                return;
            }

            bool selectFirst = false;
            if (parent.FolderChildType == FolderChildType.Parent)
            {
                // Loads the children of the directory above the entry's path. It then searches the
                // grid rows for the one whose path equals the entry's path, so that row can become
                // the selection.
                FoldersAndFiles = new FolderChildWrapper(Directory.GetParent(parent.FolderChildFullPath).FullName).LoadChildEntries(FolderChildEntryFilter, SelectedExtensionFilter);
                foreach (FolderChildWrapper item in DataGridFoldersAndFiles.Items)
                {
                    if (item.FolderChildFullPath == parent.FolderChildFullPath)
                    {
                        // The grid selection is cleared with the call that matches its selection
                        // mode before the matched row is assigned.
                        if (DataGridFoldersAndFiles.SelectionMode == DataGridSelectionMode.Single)
                        {
                            DataGridFoldersAndFiles.SelectedItem = null;
                        }
                        else
                        {
                            DataGridFoldersAndFiles.SelectedItems.Clear();
                        }
                        SelectedFolderChild = item;
                        break;
                    }
                }
            }
            else
            {
                FoldersAndFiles = parent.LoadChildEntries(FolderChildEntryFilter, SelectedExtensionFilter);
                selectFirst = true;
            }

            // Sorts by the first column, descending, after every load and before any selection, so
            // Items[0] below is the first row in that order.
            SortFoldersAndFiles(DataGridFoldersAndFiles.ColumnFromDisplayIndex(0), ListSortDirection.Descending);
            // Set after loading, so the folder box already shows this path when the fallback
            // lookup below reads TextBoxCurrentFolder.Text.
            CurrentFolder = parent.FolderChildFullPath;

            if (selectFirst && FoldersAndFiles.Count > 0)
            {
                SelectedFolderChild = (FolderChildWrapper)DataGridFoldersAndFiles.Items[0];
            }
            else if (FoldersAndFiles.Count > 0)
            {
                // Reached in the Parent case. It looks first for a row whose path equals the
                // folder box text, which ends in a backslash, and then for one equal to that
                // text's directory name. Example: box "C:\Data\" gives GetDirectoryName "C:\Data".
                SelectedFolderChild = FoldersAndFiles.Where(w => w.FolderChildFullPath.Equals(TextBoxCurrentFolder.Text, StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault();
                if (SelectedFolderChild == null)
                {
                    SelectedFolderChild = FoldersAndFiles.Where(w => w.FolderChildFullPath.Equals(Path.GetDirectoryName(TextBoxCurrentFolder.Text), StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault();
                }
            }

            // Scrolls the selection into view. Skipped when no row matched.
            if (FoldersAndFiles.Count > 0 && SelectedFolderChild != null)
            {
                DataGridFoldersAndFiles.ScrollIntoView(SelectedFolderChild);
            }
        }

        /// <summary>
        /// Each part is checked for null and then nulled, so a second call does nothing.
        /// </summary>
        private void UninitializeTimers()
        {
            if (_timer != null)
            {
                _timer.Elapsed -= _timer_Elapsed;
                _timer.Dispose();
                _timer = null;
            }
            if (_managementEventWatcherWin32_USBControllerDevice != null)
            {
                _managementEventWatcherWin32_USBControllerDevice.Stop();
                _managementEventWatcherWin32_USBControllerDevice = null;
            }
            if (_managementEventWatcherWin32_CDROMDrive != null)
            {
                _managementEventWatcherWin32_CDROMDrive.Stop();
                _managementEventWatcherWin32_CDROMDrive = null;
            }
            _wqlEventQueryWin32_USBControllerDevice = null;
            _wqlEventQueryWin32_CDROMDrive = null;
        }

        private void UpdateDataGridColumnSize(DataGrid dataGrid)
        {
            // Star sizing with weight 1 gives the first column all remaining width. It is
            // reapplied on every grid size change.
            dataGrid.Columns[0].Width = new DataGridLength(1d, DataGridLengthUnitType.Star);
        }

        private void GoToDialogModeVisualState()
        {
            // The state name is the enum member's name, so each DialogMode value selects the
            // LayoutRoot visual state of the same name.
            VisualStateManager.GoToElementState(LayoutRoot, DialogMode.ToString(), true);
        }

        private void GoToDrivesCountVisualState(int count)
        {
            // The mode-specific state is applied only when drives exist. With none, only
            // "NoDrivesFound" is set.
            if (count > 0)
            {
                VisualStateManager.GoToElementState(LayoutRoot, "DrivesFound", true);
                GoToDialogModeVisualState();
                return;
            }
            VisualStateManager.GoToElementState(LayoutRoot, "NoDrivesFound", true);
        }

        private void SetIcon()
        {
            Icon = GetWindowIcon(DialogMode);
        }

        private ImageSource GetWindowIcon(DialogMode dialogMode)
        {
            // Pack URIs point at images inside this assembly. Any DialogMode outside the three
            // cases yields null, which leaves the window with no icon.
            ImageSource icon = null;
            Uri iconUri = null;
            switch (dialogMode)
            {
                case DialogMode.OpenFolder:
                    iconUri = new Uri("pack://application:,,,/Cynerix.iM2.WPF.FileFolderDialog;component/Images/folder.png", UriKind.RelativeOrAbsolute);
                    break;
                case DialogMode.OpenFile:
                    iconUri = new Uri("pack://application:,,,/Cynerix.iM2.WPF.FileFolderDialog;component/Images/page_white.png", UriKind.RelativeOrAbsolute);
                    break;
                case DialogMode.SaveFile:
                    iconUri = new Uri("pack://application:,,,/Cynerix.iM2.WPF.FileFolderDialog;component/Images/page_white_go.png", UriKind.RelativeOrAbsolute);
                    break;
            }
            if (iconUri != null)
            {
                icon = BitmapFrame.Create(iconUri);
            }
            return icon;
        }

        private void SortFoldersAndFiles(DataGridColumn column, ListSortDirection direction)
        {
            // The column gets its sort indicator even when the view is null. Sorting uses a
            // CustomSort comparer: display index 0 compares by entry, 1 by date, and any other
            // column only changes the arrow.
            column.SortDirection = direction;
            ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(DataGridFoldersAndFiles.ItemsSource);
            if (view != null)
            {
                if (column.DisplayIndex == 0)
                {
                    view.CustomSort = new FolderChildWrapperComparer(FolderChildWrapperCompareMode.ChildEntry, column.SortDirection);
                    return;
                }
                if (column.DisplayIndex == 1)
                {
                    view.CustomSort = new FolderChildWrapperComparer(FolderChildWrapperCompareMode.Datetime, column.SortDirection);
                }
            }
        }

        /// <summary>
        /// Interprets a typed path. A bare drive "D:" becomes "D:\". An existing directory is
        /// opened, and an existing file opens its directory and selects the file. A missing path
        /// whose directory exists opens that directory, and anything else is ignored. Example:
        /// "C:\Data\new.txt" does not exist but "C:\Data" does, so C:\Data is opened.
        /// </summary>
        private void UpdateFoldersAndFiles(string userPath)
        {
            if (userPath.EndsWith(":"))
            {
                userPath += "\\";
            }

            string folder = string.Empty;
            if (Directory.Exists(userPath))
            {
                folder = new FolderChildWrapper(userPath).FolderChildFullPath;
            }
            else if (File.Exists(userPath))
            {
                folder = Path.GetDirectoryName(new FolderChildWrapper(userPath).FolderChildFullPath);
            }
            else if (Directory.Exists(GetDirectoryNameOrNull(userPath)))
            {
                folder = Path.GetDirectoryName(userPath);
            }
            else
            {
                folder = null;
            }

            if (folder != null)
            {
                string root = Directory.GetDirectoryRoot(folder);
                // The root must be one of the listed drives; otherwise the typed path is ignored.
                DriveInfoWrapper matchingDrive = Drives.FirstOrDefault(drive => string.Equals(drive.DriveRoot.FullName, root, StringComparison.OrdinalIgnoreCase));
                if (matchingDrive == null)
                {
                    return;
                }
                // Selects the matching drive and then loads the folder explicitly, so the grid
                // ends up on the typed folder rather than the drive root.
                SelectedDrive = matchingDrive;
                RefreshFoldersAndFiles(new FolderChildWrapper(folder));
                if (File.Exists(userPath))
                {
                    // Compares full paths ignoring case, so typing "c:\data\a.txt" can select a
                    // row stored as "C:\Data\a.txt".
                    FolderChildWrapper matchingFile = FoldersAndFiles.FirstOrDefault(childEntry => childEntry.FolderChildType == FolderChildType.File && string.Equals(childEntry.FolderChildFullPath, userPath, StringComparison.OrdinalIgnoreCase));
                    if (matchingFile != null)
                    {
                        SelectedFolderChild = matchingFile;
                    }
                }
            }
        }

        private void CloseWindow(bool? dialogResult)
        {
            // Close is posted, not called, so it works from the timer thread and runs only after
            // the current command handler returns.
            DialogResult = dialogResult;
            ExecuteInUI(() => Close());
        }

        private void ResetTimeOut()
        {
            // Only a positive initial timeout is restored. Otherwise mouse movement changes
            // nothing.
            if (_initialTimeOut > 0)
            {
                TimeOut = _initialTimeOut;
            }
        }

        private void CleanUpEvents()
        {
            MouseMove -= Window_MouseMove;
        }

        /// <summary>
        /// Returns the window for chaining, e.g. AddExtensionFilter("txt",
        /// "Text").AddExtensionFilter("csv", "CSV"). Duplicates are not checked.
        /// </summary>
        public WindowGeneralOpenSaveFileFolder AddExtensionFilter(string extension, string description)
        {
            ExtensionFilters.Add(new ExtensionFilterWrapper(extension, description));
            return this;
        }

        /// <summary>
        /// Key is the extension and Value the description. A null array adds nothing.
        /// </summary>
        public void AddExtensionFilters(params KeyValuePair<string, string>[] extensionFilters)
        {
            if (extensionFilters != null)
            {
                foreach (KeyValuePair<string, string> extensionFilter in extensionFilters)
                {
                    ExtensionFilters.Add(new ExtensionFilterWrapper(extensionFilter.Key, extensionFilter.Value));
                }
            }
        }

        public void ClearExtensionFilters()
        {
            // The check matters because the ExtensionFilters setter accepts null.
            if (ExtensionFilters != null)
            {
                ExtensionFilters.Clear();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void ComboBoxFileTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reloads the current folder with the newly selected filter. Before any folder is
            // shown, nothing happens.
            if (CurrentFolder != null)
            {
                RefreshFoldersAndFiles(new FolderChildWrapper(CurrentFolder));
            }
        }

        private void _drives_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Drives");
        }

        private void _managementEventWatcherWin32_CDROMDrive_EventArrived(object sender, EventArrivedEventArgs e)
        {
            UpdateDriveCollection();
        }

        private void _managementEventWatcherWin32_USBControllerDevice_EventArrived(object sender, EventArrivedEventArgs e)
        {
            UpdateDriveCollection();
        }

        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a timer thread for each tick. Only an exact 0 closes the dialog, so the
            // close happens once, on the step from 1 to 0. Example: a timeout of 30 closes after
            // about 30 one-second ticks without mouse movement.
            if ((TimeOut = TimeOut - 1) == 0)
            {
                CloseWindow(false);
            }
        }

        /// <summary>
        /// Order matters. The filter is defaulted and selected before the drives load, so the first
        /// listing already uses it, and the watchers start before the first drive scan.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_extensionFilters.Count == 0)
            {
                _extensionFilters.Add(new ExtensionFilterWrapper("*", LocalizationManager.GetTranslatedText("FFD_AllFiles")));
            }
            if (_extensionFilters.Count > 0)
            {
                SelectedExtensionFilter = _extensionFilters[0];
            }
            InitializeTimers(POLLING_DELAY);
            RefreshDrives();
            UpdateDataGridColumnSize(DataGridFoldersAndFiles);
            GoToDrivesCountVisualState(Drives.Count);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stops the timer and the WMI watchers so no tick or device event posts work to the
            // closed window.
            UninitializeTimers();
            CleanUpEvents();
        }

        private void ListBoxDrives_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedDrive != null)
            {
                // Each drive change resets the grid to that drive's root.
                RefreshFoldersAndFiles(new FolderChildWrapper(SelectedDrive.DriveName));
            }
        }

        /// <summary>
        /// Passes the folder box text to the command, not the row. OpenSavePath then takes the name
        /// from FileName. Folder and Parent rows are navigated on any click count, while files
        /// trigger Open or Save only on a double click the command allows. In OpenFolder mode the
        /// clicked row is navigated, and RefreshFoldersAndFiles ignores File rows.
        /// </summary>
        private void DataGridFoldersAndFiles_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is DataGridRow)
            {
                FolderChildWrapper child = ((DataGridRow)sender).Item as FolderChildWrapper;
                string currentFolder = TextBoxCurrentFolder.Text;
                switch (DialogMode)
                {
                    case DialogMode.OpenFile:
                        if (child.FolderChildType != FolderChildType.File)
                        {
                            RefreshFoldersAndFiles(child);
                        }
                        else if (e.ClickCount > 1 && OpenCommand.CanExecute(currentFolder))
                        {
                            OpenCommand.Execute(currentFolder);
                        }
                        break;
                    case DialogMode.SaveFile:
                        if (child.FolderChildType != FolderChildType.File)
                        {
                            RefreshFoldersAndFiles(child);
                        }
                        else if (e.ClickCount > 1 && SaveCommand.CanExecute(currentFolder))
                        {
                            SaveCommand.Execute(currentFolder);
                        }
                        break;
                    case DialogMode.OpenFolder:
                        RefreshFoldersAndFiles(child);
                        break;
                }
            }
        }

        private void DataGridFoldersAndFiles_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // While a validation error is shown, clicking a row overwrites the folder box with
            // that row's path.
            if (sender != null && sender is DataGridRow && HasValidationErrors)
            {
                FolderChildWrapper child = ((DataGridRow)sender).Item as FolderChildWrapper;
                TextBoxCurrentFolder.Text = child.FolderChildFullPath;
            }
        }

        private void DataGridFoldersAndFiles_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender != null && sender is DataGrid)
            {
                UpdateDataGridColumnSize((DataGrid)sender);
            }
        }

        private void DataGridFoldersAndFiles_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is DataGridColumnHeader)
            {
                DataGridColumn column = ((DataGridColumnHeader)sender).Column;
                // Ascending toggles to Descending; anything else, including unsorted, becomes
                // Ascending. Other columns then lose their arrow, so only one column shows a
                // direction.
                ListSortDirection direction = column.SortDirection.HasValue && column.SortDirection.Value == ListSortDirection.Ascending
                    ? ListSortDirection.Descending
                    : ListSortDirection.Ascending;
                SortFoldersAndFiles(column, direction);
                foreach (DataGridColumn otherColumn in DataGridFoldersAndFiles.Columns)
                {
                    if (otherColumn != column)
                    {
                        otherColumn.SortDirection = null;
                    }
                }
            }
        }

        private void AutoCompleteTextBoxCurrentFolder_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender != null && sender is AutoCompleteTextBox)
            {
                AutoCompleteTextBox textBox = (AutoCompleteTextBox)sender;
                // Enter navigates the grid to the typed path through UpdateFoldersAndFiles.
                if (e.Key == Key.Enter || e.Key == Key.Return)
                {
                    UpdateFoldersAndFiles(textBox.Text);
                }
            }
        }

        private void TextBoxCurrentFolder_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender != null && sender is TextBox)
            {
                TextBox textBox = (TextBox)sender;
                // Enter here only sets SelectedFolderChild to a wrapper of the typed text and does
                // not reload the grid.
                if (e.Key == Key.Enter || e.Key == Key.Return)
                {
                    SelectedFolderChild = new FolderChildWrapper(textBox.Text);
                }
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            ResetTimeOut();
        }

        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                _numberOfValidationErrors++;
            }
            else
            {
                _numberOfValidationErrors--;
            }
            // Derived from the count rather than the last event, so it stays true until every
            // added error is removed. Example: two Added and one Removed leave a count of 1, so
            // the flag stays true.
            HasValidationErrors = _numberOfValidationErrors > 0;
        }
    }
}
