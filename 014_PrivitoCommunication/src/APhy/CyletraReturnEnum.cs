namespace Privito.Communication.APhy;

/// <summary>
/// Byte-sized; zero is success and the ranges group EEPROM and I2C master errors.
/// </summary>
public enum CyletraReturnEnum : byte
{
    CYLETRA_SUCCESS = 0, /* Success */
    CYLETRA_RET_OK = CYLETRA_SUCCESS,
    RETURN_OK = CYLETRA_SUCCESS,

    /* EEPROM access */
    CYLETRA_ERR_EEPROM_INVALID_ARGUMENT = 1, /* EEPROM: Invalid argument */
    CYLETRA_ERR_EEPROM_UNLOCK_FAILED = 2, /* EEPROM: Unlock procedure failed */
    /// <summary>
    /// A write must fit both the page size and the remaining space from the current address.
    /// </summary>
    CYLETRA_ERR_EEPROM_INVALID_BUF_SIZE = 3, /* EEPROM: The provided buffer is larger than the max page size, or the provided buffer is larger than (EEPROM_SIZE - current addres)*/
    CYLETRA_ERR_EEPROM_WRITE_TIMEOUT = 4, /* EEPROM: Timed out during write, didn't receive the expected response from the VA70xx*/

    /* I2C master*/
    CYLETRA_ERR_I2C_MASTER_NACK_RECEIVED = 5, /* I2C master: NACK received */
    CYLETRA_ERR_I2C_MASTER_READ_TIMEOUT = 6, /* I2C master: Read operation timed-out*/
    CYLETRA_ERR_I2C_MASTER_PENDING_ACK_TIMEOUT = 7, /* I2C master: Timed out waiting pending ack*/
    CYLETRA_ERR_I2C_MASTER_TX_FIFO_FULL_TIMEOUT = 8, /* I2C master: Timed out waiting for data or ack*/
    CYLETRA_ERR_I2C_MASTER_COMMAND_RECEIVED_WHILE_EXPECTING_DATA = 9, /* I2C master: */
    CYLETRA_ERR_I2C_MASTER_READ_OPERATION_WHILE_EXPECTING_ACK = 10, /* I2C master: */
    CYLETRA_ERR_I2C_MASTER_RECEIVED_DATA_OUT_OF_ORDER = 11 /* I2C master: */
}
