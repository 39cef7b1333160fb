/*
 * Four level codes 0 to 3, with role names as aliases: Guest, Everyone and Operator at 0, Engineer
 * 1, Expert and Sales 2, Admin and Developer 3.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum LevelCodes
    {
        Level0 = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Guest = Level0,
        Everyone = Level0,
        Operator = Level0,
        Engineer = Level1,
        Expert = Level2,
        Sales = Level2,
        Admin = Level3,
        Developer = Level3
    }
}
