/*
 * Syslog facility codes held in a byte; values 10 to 15 have no member, so Local0 starts at 16.
 */
namespace TelriTra
{
    enum eLogFacility : byte
    {
        Kernel = 0,
        User = 1,
        Mail = 2,
        Daemon = 3,
        Auth = 4,       // security related
        Syslog = 5,
        Lpr = 6,
        News = 7,
        UUCP = 8,
        Cron = 9,
        Local0 = 16,
        Local1 = 17,
        Local2 = 18,
        Local3 = 19,
        Local4 = 20,
        Local5 = 21,
        Local6 = 22,
        Local7 = 23
    }
}
