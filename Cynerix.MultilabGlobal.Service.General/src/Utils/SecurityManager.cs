using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The client's login session. The security levels (PIN hashes and allowed tasks) come from the
    /// service; a PIN that matches a level makes it the current one. Without a login, or after the
    /// inactivity timeout, the lowest level is current. SessionChanged tells the screens.
    /// </summary>
    public class SecurityManager
    {
        private static readonly object SyncRoot = new object();
        private static SecurityManager _instance;

        /// <summary>After this long without ResetInactivityTimeout a logged-in user is logged out.</summary>
        public static TimeSpan InactivityTimeout = TimeSpan.FromMinutes(10);

        private readonly Timer _inactivityTimer;
        private SecurityLevel _current;

        public event EventHandler SessionChanged;

        private SecurityManager(List<SecurityLevel> securityLevels)
        {
            SecurityLevels = securityLevels;
            _current = Lowest;
            _inactivityTimer = new Timer(_ => Logout());
        }

        /// <summary>The session of this client; the levels are read from the service on first use.</summary>
        public static SecurityManager Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    return _instance ?? (_instance = new SecurityManager(GetSecurityLevels()));
                }
            }
        }

        private static List<SecurityLevel> GetSecurityLevels()
        {
            using (var service = new Adapters.MultiLabGeneralServiceAdapter(new Wpf.Client.Proxies.MultiLabGeneralServiceProxy()))
                return service.GetSecurityLevels();
        }

        public List<SecurityLevel> SecurityLevels { get; private set; }

        private SecurityLevel Lowest
        {
            get { return SecurityLevels.OrderBy(l => l.LevelCode).FirstOrDefault(); }
        }

        public SecurityLevel Current
        {
            get { return _current; }
        }

        public bool IsAuthorized(Tasks task)
        {
            return _current != null && _current.IsAuthorized(task);
        }

        /// <summary>The highest level whose PIN this is, or null.</summary>
        public SecurityLevel GetByPin(string pin)
        {
            return SecurityLevels.Where(l => l.VerifyPin(pin)).OrderByDescending(l => l.LevelCode).FirstOrDefault();
        }

        /// <summary>Makes the PIN's level current; false (and no change) for an unknown PIN.</summary>
        public bool Login(string pin)
        {
            SecurityLevel level = GetByPin(pin);
            if (level == null)
                return false;

            SetCurrent(level);
            ResetInactivityTimeout();
            return true;
        }

        public void Logout()
        {
            _inactivityTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            SetCurrent(Lowest);
        }

        /// <summary>Restarts the inactivity countdown of a logged-in user.</summary>
        public void ResetInactivityTimeout()
        {
            if (_current != null && _current != Lowest)
                _inactivityTimer.Change(InactivityTimeout, System.Threading.Timeout.InfiniteTimeSpan);
        }

        /// <summary>Asks the service to replace the level's PIN (given by its current hash) with the new PIN.</summary>
        public bool ChangePinCode(LevelCodes levelCode, string oldPinHash, string newPin)
        {
            string newPinHash = SecurityHelper.Hash(newPin);
            bool changed;
            using (var service = new Adapters.MultiLabGeneralServiceAdapter(new Wpf.Client.Proxies.MultiLabGeneralServiceProxy()))
                changed = service.ChangePinCode(levelCode, oldPinHash, newPinHash);
            if (changed)
                SecurityLevels.Where(l => l.LevelCode == levelCode).ToList().ForEach(l => l.UpdatePin(newPinHash));
            return changed;
        }

        /// <summary>Takes over a PIN the service reports as changed (another client changed it).</summary>
        public void UpdatePin(LevelCodes levelCode, string pinHash)
        {
            SecurityLevels.Where(l => l.LevelCode == levelCode).ToList().ForEach(l => l.UpdatePin(pinHash));
        }

        private void SetCurrent(SecurityLevel level)
        {
            bool changed = _current != level;
            _current = level;
            if (changed)
                SessionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
