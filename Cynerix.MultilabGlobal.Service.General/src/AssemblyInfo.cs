using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Allgemeine Informationen über eine Assembly werden über die folgenden
// Attribute gesteuert. Ändern Sie diese Attributwerte, um die Informationen zu ändern,
// die mit einer Assembly verknüpft sind.
[assembly: AssemblyTitle("Cynerix.MultilabGlobal.Service.General")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("Release: 07.-15.Nov.2012")]
[assembly: AssemblyCompany("Example Instruments N.V.")]
[assembly: AssemblyProduct("Cynerix.MultilabGlobal.Service.General")]
[assembly: AssemblyCopyright("Copyright ©  2008")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Durch Festlegen des Attributs ComVisible auf FALSE werden die Typen in dieser Assembly
// für COM-Komponenten unsichtbar.  Wenn Sie auf einen Typ in dieser Assembly von
// COM aus zugreifen müssen, legen Sie das ComVisible-Attribut für diesen Typ auf "True" fest.
[assembly: ComVisible(false)]

// Die folgende GUID bestimmt die ID der Typbibliothek, wenn dieses Projekt für COM verfügbar gemacht wird
[assembly: Guid("1b30b40a-1e61-4217-b6ef-669e23e8303f")]

// Versionsinformationen für eine Assembly bestehen aus den folgenden vier Werten:
//
//      Hauptversion
//      Nebenversion 
//      Buildnummer
//      Revision
//
[assembly: AssemblyVersion("5.2.0.0")]
[assembly: AssemblyFileVersion("3.4.17043")]

// Assembly of Framework to guarantee compatibility of messages to the framework
[assembly: AssemblyInformationalVersion("0.4.17043")]
