using Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.Base;
using Microsoft.Win32;
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    /// <summary>
    ///     Custom action that configures the display name of this product.
    /// </summary>
    /// <remarks>
    ///     This is used in control panel's Add/Remove programs.
    ///     
    /// REQUIRES STATE:
    /// -
    /// </remarks>
    /// <seealso cref="Properties.ProductName"/>
    /// <seealso cref="Properties.ProductCode"/>
    /// <seealso cref="Properties.ProductVersion"/>
    /// <seealso cref="Properties.ALLUSERS"/>

    public sealed class CustomActionConfigureProductDisplayName : CustomAction
    {
        /// <summary>
        ///     the key holding the display name. 
        /// </summary>
        private const string KEY_DISPLAY_NAME = "DisplayName";

        /// <summary>
        ///     the key holding the product name.
        /// </summary>
        private const string KEY_PRODUCT_NAME = "ProductName";

        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The parent installer.
        /// </param>
        public CustomActionConfigureProductDisplayName(Installer installer)
            : base(installer, "ConfigureProductDisplayName", "Configures the product display name.", false)
        {
        }

        /// <summary>
        ///     Validates prerequisites.
        /// </summary>
        /// <param name="state">
        ///     The current state.
        /// </param>
        /// <returns>
        ///     Whether the custom action should be executed.
        /// </returns>
        protected sealed override bool OnShouldExecute(IDictionary state)
        {
            if (state == null)
            {
                throw new System.InvalidOperationException("state not set");
            }

            if (state.Count == 0)
            {
                throw new System.InvalidOperationException("no state available");
            }

            // Each required property must be non-empty; all four are read again in OnExecute
            // without further checks.
            if (GetValue<string>(state, Properties.ProductName).Length == 0)
            {
                throw new System.InvalidOperationException("ProductName not properly set");
            }

            if (GetValue<string>(state, Properties.ProductCode).Length == 0)
            {
                throw new System.InvalidOperationException("ProductCode not properly set");
            }

            if (GetValue<string>(state, Properties.ProductVersion).Length == 0)
            {
                throw new System.InvalidOperationException("ProductVersion not properly set");
            }

            if (GetValue<string>(state, Properties.ALLUSERS).Length == 0)
            {
                throw new System.InvalidOperationException("ALLUSERS not properly set");
            }

            return base.OnShouldExecute(state);
        }

        /// <summary>
        ///     Executes the custom action.
        /// </summary>
        /// <param name="state">
        ///     The current state.
        /// </param>
        protected sealed override void OnExecute(IDictionary state)
        {

            string productName = GetValue<string>(state, Properties.ProductName);
            string productCode = GetValue<string>(state, Properties.ProductCode);
            string productVersion = GetValue<string>(state, Properties.ProductVersion);
            // Only the exact value "1" counts as a per-machine install; any other non-empty value
            // selects the per-user branch.
            bool allUsers = (GetValue<string>(state, Properties.ALLUSERS).Equals("1")); // if property exists at this point assume it is valid

            // The product code must parse as a Guid, otherwise the Guid constructor throws before
            // any registry change.
            string productId = DeployUtils.DeriveProductId(new Guid(productCode));
            string regKeyPath = string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}", productCode);

            // use an RW root key here, since it exists
            RegistryKey regKey;

            // insert a display name here that shows in add/remove programs
            regKey = Registry.LocalMachine.OpenSubKey(regKeyPath, true);

            // The Uninstall key must already exist; this action only edits it and never creates
            // it.
            if (regKey == null)
            {
                throw new System.InvalidOperationException(string.Format("failure opening HKEY_LM\\{0}", regKeyPath));
            }

            // The old value is read only for the log; an absent value logs as empty.
            string displayNameOld = (string)regKey.GetValue(KEY_DISPLAY_NAME, string.Empty);
            // The version is appended with a space, e.g. "Multilab" and "2.1.0" give "Multilab
            // 2.1.0".
            string displayNameNew = productName + " " + productVersion;

            regKey.SetValue(KEY_DISPLAY_NAME, displayNameNew);

            Log("Product display name changed: REGKEY = HKEY_LM\\{0} ; OLD VALUE = {1} ; NEW VALUE = {2}", regKeyPath, displayNameOld, displayNameNew);

            // change the Product name to include the version, this will show up in Add/Remove programs (as well as the advertised name prior to installation, but we cannot affect that at this time)
            regKeyPath = allUsers ? string.Format(@"Installer\Products\{0}", (productId)) : string.Format(@"SOFTWARE\Microsoft\Installer\Products\{0}", (productId));

            regKey = allUsers ? Registry.ClassesRoot.OpenSubKey(regKeyPath, true) : Registry.CurrentUser.OpenSubKey(regKeyPath, true);

            // By this point the Uninstall display name has already been written, so a failure here
            // leaves only the first change applied.
            if (regKey == null)
            {
                throw new System.InvalidOperationException(string.Format("failure opening {0}\\{1}", allUsers ? "HKEY_CR" : "HKEY_CU", regKeyPath));
            }

            string productNameOld = (string)regKey.GetValue(KEY_PRODUCT_NAME, string.Empty);
            string productNameNew = productName + " " + productVersion;

            regKey.SetValue(KEY_PRODUCT_NAME, productNameNew);

            Log("Product display name changed: REGKEY = {0}\\{1} ; OLD VALUE = {2} ; NEW VALUE = {3}", allUsers ? "HKEY_CR" : "HKEY_CU", regKeyPath, productNameOld, productNameNew);


        }
    }
}
