/*
 * Edits a date and time together with a time zone ID, then applies both to the server when the
 * dialog's command runs. One DateTime field holds the shown clock. The Date, Hour, Minute and
 * Second setters each rewrite part of that clock and notify every part that can shift. Timezone
 * moves the clock by the difference between zone offsets. The zone ID given at construction is
 * kept, and at save time a changed zone adds a confirmation prompt and a machine reboot after the
 * date is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System.Windows;
using Cynerix.iM2.Localization;
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    class ViewModelChangeServerDate : ViewModelBase
    {
        /// <summary>
        /// Zone ID given at construction; the save step compares it with the current ID to decide
        /// whether to confirm and reboot.
        /// </summary>
        private string _originalTimeZoneId;
        private DateTime _dto;
        private string _timezoneID;
        /// <summary>
        /// Every system time zone, read once when the view model is built; the setter raises no
        /// change notification.
        /// </summary>
        private List<TimeZoneInfo> _OffsetOptions = TimeZoneInfo.GetSystemTimeZones().ToList();
        private ICommand _SetServerTimeCommand;


        public ViewModelChangeServerDate(DateTime d, string tzID)
        {
            _dto = d;

            _originalTimeZoneId = _timezoneID = tzID;
        }

        #region Properties

        public List<TimeZoneInfo> OffsetOptions
        {
            get
            {
                return _OffsetOptions;
            }

            set
            {
                if (_OffsetOptions != value)
                {
                    _OffsetOptions = value;
                }
            }
        }

        public String Timezone
        {
            get
            {
                return _timezoneID;
            }
            set
            {
                // A null value is ignored. Both IDs go through FindSystemTimeZoneById, which
                // throws for an ID that is not a system zone. Only base offsets are compared, so
                // daylight saving plays no part in the shift.
                if ((value != null) && (_timezoneID != value))
                {
                    // Moves the shown clock by the difference in base offsets. For
                    // example, going from a +1 zone to a +3 zone adds 2 hours, so the same instant
                    // is shown in the new zone.
                    _dto = _dto.Add(
                        TimeZoneInfo.FindSystemTimeZoneById(value).BaseUtcOffset - 
                        TimeZoneInfo.FindSystemTimeZoneById(_timezoneID).BaseUtcOffset);

                    _timezoneID = value;

                    OnPropertyChanged(() => Timezone);
                    OnPropertyChanged(() => Date);
                    OnPropertyChanged(() => Hour);
                    OnPropertyChanged(() => Minute);
                    OnPropertyChanged(() => Second);

                    // DateChanged is raised with a null sender and null arguments, here and in the
                    // other setters, so handlers cannot rely on either.
                    if (DateChanged != null)
                        DateChanged(null, null);
                }
            }
        }

        public DateTime Date
        {
            get
            {
                return _dto.Date;
            }
            set
            {
                if (_dto.Date != value)
                {
                    // Replaces only the calendar day and keeps hour, minute and second; the
                    // rebuilt value drops any fraction of a second and has an unspecified Kind.
                    _dto = new DateTime(value.Year, value.Month, value.Day, _dto.Hour, _dto.Minute, _dto.Second);

                    OnPropertyChanged(() => Date);

                    if (DateChanged != null)
                        DateChanged(null, null);
                }
            }
        }

        public int Hour
        {
            get
            {
                return _dto.Hour;
            }
            set
            {
                if (_dto.Hour != value)
                {
                    // Adds the difference instead of rebuilding the value, so setting Hour to 14
                    // at 10:30 adds 4 hours; a value past 23 rolls into the next day, which is why
                    // Date is notified too.
                    _dto = _dto.AddHours(value - _dto.Hour);

                    OnPropertyChanged(() => Hour);
                    OnPropertyChanged(() => Date);

                    if (DateChanged != null)
                        DateChanged(null, null);
                }
            }
        }

        public int Minute
        {
            get
            {
                return _dto.Minute;
            }
            set
            {
                if (_dto.Minute != value)
                {
                    // Works like Hour: at 10:59, setting Minute to 60 adds 1 minute and gives
                    // 11:00, hence the Hour notification.
                    _dto = _dto.AddMinutes(value - _dto.Minute);

                    OnPropertyChanged(() => Minute);
                    OnPropertyChanged(() => Hour);

                    if (DateChanged != null)
                        DateChanged(null, null);
                }
            }
        }

        public int Second
        {
            get
            {
                return _dto.Second;
            }
            set
            {
                if (_dto.Second != value)
                {
                    _dto = _dto.AddSeconds(value - _dto.Second);

                    OnPropertyChanged(() => Second);
                    OnPropertyChanged(() => Minute);

                    if (DateChanged != null)
                        DateChanged(null, null);
                }
            }
        }
        #endregion

        public event EventHandler DateChanged;

        /// <summary>
        /// Shifts the clock by the given count, backwards when negative, and unlike the setters
        /// does not raise DateChanged.
        /// </summary>
        public void AddTimeSeconds(int seconds)
        {
            _dto = _dto.AddSeconds(seconds);

            OnPropertyChanged(() => Date);
            OnPropertyChanged(() => Hour);
            OnPropertyChanged(() => Minute);
            OnPropertyChanged(() => Second);
        }




        public ICommand SetServerTimeCommand
        {
            get
            {
                // Built once and cached; it can run only when WPFUtils.IsValid accepts the
                // parameter cast to a Window.
                _SetServerTimeCommand = _SetServerTimeCommand ?? new RelayCommand<Object>((o) =>
                {
                    SetServerTimeCommandLogic(o);
                },
                (o) =>
                {
                    return WPFUtils.IsValid(o as Window);
                });

                return _SetServerTimeCommand;
            }
        }

        private void SetServerTimeCommandLogic(Object o)
        {
            bool changeTimeZone = false;

            // A changed zone needs confirmation; any answer but Yes returns before anything is
            // sent to the server.
            if (_originalTimeZoneId != _timezoneID)
            {
                WindowGeneralConfirmation w = new WindowGeneralConfirmation(
                        LocalizationManager.GetTranslatedText("ChangeTimeZoneConfirmation"),
                         LocalizationManager.GetTranslatedText("ChangeTimeZone"),
                         MessageBoxButtons.YesNo, MessageBoxIcon.None);

                LightBoxUtils.ShowWindow(w);

                if (w.DialogResult == System.Windows.Forms.DialogResult.Yes)
                    changeTimeZone = true;
                else
                    return;
            }

            // The date and zone are written before the optional reboot, and the reboot happens
            // only for a confirmed zone change.
            Utils.SetServerDateAndTime(_dto, _timezoneID);

            if (changeTimeZone)
                Utils.RebootMachine();

            (o as Window).Close();
        }
    }
}
