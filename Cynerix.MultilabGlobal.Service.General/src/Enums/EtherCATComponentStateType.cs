/*
 * EtherCAT component states. Undefined is 0 and the INIT, PREOP, BOOT and SAFEOP slave states take
 * 1 to 4. From OP at 0x08 up to 0x8000, each member is a single bit, covering errors, link states
 * and ports A to D.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum EtherCATComponentStateType
    {
        EC_COMPONENT_STATE_UNDEFINED = 0x00,
        SLAVE_INIT_STATE = 0x01,
        SLAVE_PREOP_STATE = 0x02,
        SLAVE_BOOT_STATE = 0x03,
        SLAVE_SAFEOP_STATE = 0x04,
        SLAVE_OP_STATE = 0x08,
        SLAVE_SIGNALS_ERROR = 0x10,
        INVALID_VENDORID = 0x20,
        INITIALIZATION_ERROR = 0x40,
        SLAVE_DISABLED = 0x80,
        SLAVE_NOT_PRESENT = 0x100,
        SLAVE_LINK_ERROR = 0x200,
        SLAVE_MISSING_LINK = 0x400,
        SLAVE_UNEXPECTED_LINK = 0x800,
        COMM_PORT_A = 0x1000,
        COMM_PORT_B = 0x2000,
        COMM_PORT_C = 0x4000,
        COMM_PORT_D = 0x8000,
    }
}
