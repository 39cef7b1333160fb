namespace DeployAgent.Utils
{
    /// <summary>
    /// Shell folder ids (CSIDL_*). Those that name a file-system folder have the same value in
    /// Environment.SpecialFolder; the others (printers, recycle bin, ...) are virtual folders.
    /// </summary>
    public enum SpecialFolders
    {
        CSIDL_PROGRAMS = 0x0002,
        CSIDL_CONTROLS = 0x0003,
        CSIDL_PRINTERS = 0x0004,
        CSIDL_STARTUP = 0x0007,
        CSIDL_RECENT = 0x0008,
        CSIDL_SENDTO = 0x0009,
        CSIDL_BITBUCKET = 0x000a,
        CSIDL_STARTMENU = 0x000b,
        CSIDL_TEMPLATES = 0x0015,
        CSIDL_COMMON_STARTMENU = 0x0016,
        CSIDL_COMMON_STARTUP = 0x0018,
        CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019,
        CSIDL_PRINTHOOD = 0x001b,
        CSIDL_ALTSTARTUP = 0x001d,
        CSIDL_COMMON_ALTSTARTUP = 0x001e,
        CSIDL_COMMON_FAVORITES = 0x001f,
        CSIDL_COMMON_APPDATA = 0x0023,
        CSIDL_WINDOWS = 0x0024,
        CSIDL_SYSTEM = 0x0025,
        CSIDL_PROGRAM_FILES = 0x0026,
        CSIDL_SYSTEMX86 = 0x0029,
        CSIDL_PROGRAM_FILESX86 = 0x002a,
        CSIDL_PROGRAM_FILES_COMMON = 0x002b,
        CSIDL_PROGRAM_FILES_COMMONX86 = 0x002c,
        CSIDL_COMMON_TEMPLATES = 0x002d,
        CSIDL_COMMON_DOCUMENTS = 0x002e,
        CSIDL_COMMON_ADMINTOOLS = 0x002f,
        CSIDL_ADMINTOOLS = 0x0030,
        CSIDL_CONNECTIONS = 0x0031,
        CSIDL_COMMON_MUSIC = 0x0035,
        CSIDL_COMMON_PICTURES = 0x0036,
        CSIDL_COMMON_VIDEO = 0x0037,
        CSIDL_RESOURCES = 0x0038,
        CSIDL_RESOURCES_LOCALIZED = 0x0039,
        CSIDL_COMMON_OEM_LINKS = 0x003a,
        CSIDL_CDBURN_AREA = 0x003b,
        CSIDL_COMPUTERSNEARME = 0x003d,
    }
}
