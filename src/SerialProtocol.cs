namespace VisionPickPlace;

/// <summary>
/// Commands without a payload that act on the whole machine (sent by SendSystemShortCommand).
/// </summary>
public enum CMD_ID_SHORT : byte
{
    HOST_CMD_SYSTEM_HARD_STOP = 0x30,
    HOST_CMD_SYSTEM_SOFT_STOP = 0x31,
    HOST_CMD_SYSTEM_HARD_PAUSE = 0x32,
    HOST_CMD_SYSTEM_SOFT_PAUSE = 0x33,
    HOST_CMD_SYSTEM_RESUME = 0x34,
    HOST_CMD_RESET_COUNT_FROM = 0x35,
    HOST_CMD_SYSTEM_RESET = 0x36,
}

/// <summary>
/// Program run-control commands (sent by SendProgramControlCommand); a slot command carries the slot index.
/// </summary>
public enum CMD_ID_LONG : byte
{
    HOST_CMD_PROGRAM_RUN_SLOT = 0x40,
    HOST_CMD_PROGRAM_RESUME_SLOT = 0x41,
    HOST_CMD_PROGRAM_STOP_SLOT = 0x42,
    HOST_CMD_PROGRAM_PAUSE_SLOT_IMMEDIATE = 0x43,
    HOST_CMD_PROGRAM_RUN_ALL = 0x44,
    HOST_CMD_PROGRAM_STOP_ALL = 0x45,
    HOST_CMD_SYSTEM_RUN_OR_RESUME = 0x46,
    HOST_CMD_PROGRAM_PAUSE_SLOT = 0x47,
    HOST_CMD_PROGRAM_STOP_SLOT_BUFFERED = 0x48,
    HOST_CMD_PROGRAM_STEP_SLOT = 0x49,
}

public enum RESULT_STATUS : byte
{
    STATUS_OK = 0,
    RES_DENY = 1,
    RES_ERROR = 2,
}

public enum DENY_REASON : byte
{
    NONE = 0,
    BUTTON_PRESSED = 1,
    LONG_COMMAND_ACTIVE = 2,
    MOTOR_BUSY = 3,
    SYSTEM_RESET_REQUIRED = 4,
    RUN_INTERLOCK = 5,
}

public enum SysErrorCode : byte
{
    NoError = 0,
}
