/*
 * Command bytes for the suit protocol, followed by CMD_ aliases that reuse the same byte values.
 * Callers cast a member to byte to get the header of a request.
 */
namespace Jalvorix.Smartsuit.Commands {

	public enum SmartsuitCommandMSG {
        /// <summary>
        /// Values are written in hexadecimal, and the numbering is not contiguous.
        /// </summary>
        BROADCAST_ADDR = 0xAE,
        START_COMMUNICATION = 0x55,
        READ_FRAME = 0x36,
        WRITE_FRAME = 0x37,
        GET_ADDR = 0x38,
        TRIGGER_CONDITION = 0x39,
        SYS_RESET = 0x40,
        SECURE_FLASH = 0x41,
        SYS_UPGRADE = 0x42,
        READ_FW_INFO = 0x43,
        ENABLE_FUSED_DATA = 0x45,
        ENABLE_RAW_DATA = 0x46,
        HUB_SYS_UPGRADE = 0x47,
        SENSORS_SYS_UPGRADE = 0x48,
        READ_NETWORK_CONFIG = 0x49,
        WRITE_NETWORK_CONFIG = 0x50,
        SENSORS_SYS_AUTOADDRESS = 0x51,
        SEND_UNITY_DATA = 0x52,
        USE_SPECIFIC_ADDR = 0x56,
        USE_BROADCAST_ADDR = 0x57,
        SET_BODY_DIMENSIONS = 0x58,
        GET_BODY_DIMENSIONS = 0x59,
        PERFORM_APOSE = 0x60,
        CLEAR_APOSE = 0x61,
        SYS_RESET_A_POSE = 0x62,
        READ_HUB_INFO = 0x63,
        SET_POSITION = 0x64,
        USE_BODY_MODEL = 0x65,
        NO_BODY_MODEL = 0x66,
        READ_BODY_LOCATION = 0x67,
        RESET_KALMAN_FILTER = 0x68,
        GEO_INFO_COMMAND = 0x73,
        GET_GEO_INFO = 0x75,
        TOGGLE_CONTROL = 0x76,

        /// <summary>
        /// Each alias has the same underlying value as the member it names, so the two compare
        /// equal. Because of this, ToString on such a value may return either name, and code should
        /// compare values rather than names.
        /// </summary>
        CMD_RESTART = RESET_KALMAN_FILTER,
        CMD_HARD_RESTART = SYS_RESET,
        CMD_CALIBRATE = PERFORM_APOSE,
        CMD_BROADCAST = USE_BROADCAST_ADDR,
        CMD_A_POSE = CLEAR_APOSE,
        CMD_RAW_DATA = ENABLE_RAW_DATA,
        CMD_FUSED_DATA = ENABLE_FUSED_DATA,
        CMD_FFB_MODE = USE_BODY_MODEL,
        CMD_FFM_MODE = NO_BODY_MODEL,
        CMD_TOGGLE_CONTROL = TOGGLE_CONTROL
	}
}
