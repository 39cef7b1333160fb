/*
 * Collects an assembly's descriptive and version metadata into one object whose properties are set
 * once in the constructor and are read-only outside it. FromAssembly is the usual entry point. It
 * reads each assembly-level attribute by reflection, passes the values to the constructor, and
 * turns any missing or malformed attribute into a single InvalidOperationException.
 */
using System;
using System.Reflection;

namespace DeployAgent.Utils
{
    public class AppInfo
    {
        public string Product { get; private set; }
        public string Title { get; private set; }
        public string Alias { get; private set; }
        public string Description { get; private set; }
        public string Company { get; private set; }
        public string Copyright { get; private set; }
        public string Trademark { get; private set; }
        public string Configuration { get; private set; }

        public string DisplayVersion { get; private set; }
        public Version ProductVersion { get; private set; }
        public Version FileVersion { get; private set; }

        public AppInfo(string product, string title, string alias, string description,
            string company, string copyright, string trademark, string configuration,
            string displayVersion, Version productVersion, Version fileVersion)
        {
            Product = product;
            Title = title;
            Alias = alias;
            Description = description;
            Company = company;
            Copyright = copyright;
            Trademark = trademark;
            Configuration = configuration;
            DisplayVersion = displayVersion;
            ProductVersion = productVersion;
            FileVersion = fileVersion;
        }

        /// <summary>
        /// Every one of the nine attributes read here must be present, because each lookup is cast
        /// with as and then dereferenced. A missing one yields null, and the member access then
        /// fails.
        /// </summary>
        public static AppInfo FromAssembly(Assembly assembly)
        {
            // Thrown before the try block, so a null argument reaches the caller as
            // ArgumentNullException rather than being wrapped.
            if (assembly == null)
                throw new ArgumentNullException();

            try
            {
                // get values
                string product = (Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute)) as AssemblyProductAttribute).Product;
                string title = (Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute)) as AssemblyTitleAttribute).Title;
                string alias = (Attribute.GetCustomAttribute(assembly, typeof(AssemblyDefaultAliasAttribute)) as AssemblyDefaultAliasAttribute).DefaultAlias;
                string description = (Attribute.GetCustomAttribute(assembly, typeof(AssemblyDescriptionAttribute)) as AssemblyDescriptionAttribute).Description;
                string company = (Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute)) as AssemblyCompanyAttribute).Company;
                string copyright = (Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute).Copyright;
                string trademark = (Attribute.GetCustomAttribute(assembly, typeof(AssemblyTrademarkAttribute)) as AssemblyTrademarkAttribute).Trademark;
                string configuration = (Attribute.GetCustomAttribute(assembly, typeof(AssemblyConfigurationAttribute)) as AssemblyConfigurationAttribute).Configuration;

                string displayVersion = (Attribute.GetCustomAttribute(assembly, typeof(AssemblyInformationalVersionAttribute)) as AssemblyInformationalVersionAttribute).InformationalVersion;
                // Taken from the assembly's identity rather than from a custom attribute, so no
                // attribute lookup is involved.
                Version productVersion = assembly.GetName().Version;
                Version fileVersion = new Version(
                           (Attribute.GetCustomAttribute(assembly, typeof(AssemblyFileVersionAttribute)) as AssemblyFileVersionAttribute).Version);

                return new AppInfo(product, title, alias, description, company, copyright, trademark, configuration,
                    displayVersion, productVersion, fileVersion);
            }
            catch (Exception ex)
            {
                // Any failure above, whether a null from a missing attribute or a parse error, is
                // rethrown with the original kept as the inner exception.
                throw new InvalidOperationException("insufficient assembly metadata", ex);
            }
        }
    }
}
