/*
 * Supplies one process-wide provider, an AppSettingsPackageProvider unless another is assigned,
 * whose Package is built by the subclass's CreatePackage on first read and then cached.
 */
using DeployAgent.Core;

namespace DeployAgent.Configuration
{
    public abstract class PackageProvider
    {
        private static PackageProvider _instance;
        private Package _package;

        public static PackageProvider Instance
        {
            get { return _instance ?? (_instance = new AppSettingsPackageProvider()); }
            set { _instance = value; }
        }

        protected PackageProvider()
        {
        }

        public Package Package
        {
            // A null result is not cached, so CreatePackage runs again on the next read.
            get { return _package ?? (_package = CreatePackage()); }
        }

        protected abstract Package CreatePackage();
    }
}
