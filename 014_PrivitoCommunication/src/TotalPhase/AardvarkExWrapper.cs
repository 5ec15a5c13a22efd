namespace TotalPhase
{
    /// <summary>
    /// Values are bit combinations: bit 0 enables SPI and bit 1 enables I2C, and QUERY reads the
    /// configuration without changing it.
    /// </summary>
    public enum AardvarkConfig
    {
        AA_CONFIG_GPIO_ONLY = 0x00,
        AA_CONFIG_SPI_GPIO = 0x01,
        AA_CONFIG_GPIO_I2C = 0x02,
        AA_CONFIG_SPI_I2C = 0x03,

        AA_CONFIG_QUERY = 0x80  //!< Queries the adapter configuration
    };


    /// <summary>
    /// Zero is success and all errors are negative, grouped by subsystem in hundreds.
    /// </summary>
    public enum AardvarkStatus
    {
        OK = 0,
        UNABLE_TO_LOAD_LIBRARY = -1,
        UNABLE_TO_LOAD_DRIVER = -2,
        UNABLE_TO_LOAD_FUNCTION = -3,
        INCOMPATIBLE_LIBRARY = -4,
        INCOMPATIBLE_DEVICE = -5,
        COMMUNICATION_ERROR = -6,
        UNABLE_TO_OPEN = -7,
        UNABLE_TO_CLOSE = -8,
        INVALID_HANDLE = -9,
        CONFIG_ERROR = -10,

        I2C_NOT_AVAILABLE = -100,
        I2C_NOT_ENABLED = -101,
        I2C_READ_ERROR = -102,
        I2C_WRITE_ERROR = -103,
        I2C_SLAVE_BAD_CONFIG = -104,
        I2C_SLAVE_READ_ERROR = -105,
        I2C_SLAVE_TIMEOUT = -106,
        I2C_DROPPED_EXCESS_BYTES = -107,
        I2C_BUS_ALREADY_FREE = -108,

        GPIO_NOT_AVAILABLE = -400,

        I2C_MONITOR_NOT_AVAILABLE = -500,
        I2C_MONITOR_NOT_ENABLED = -501
    };

    /// <summary>
    /// Single-bit masks, one per pin, which can be ORed together.
    /// </summary>
    public enum AardvarkGpioBits
    {
        AA_GPIO_SCL = 0x01,
        AA_GPIO_SDA = 0x02,
        AA_GPIO_MISO = 0x04,
        AA_GPIO_SCK = 0x08,
        AA_GPIO_MOSI = 0x10,
        AA_GPIO_SS = 0x20
    };

    /// <summary>
    /// Bit flags that can be combined for one I2C transfer.
    /// </summary>
    public enum AardvarkI2cFlags
    {
        AA_I2C_NO_FLAGS = 0x00,
        AA_I2C_10_BIT_ADDR = 0x01,
        AA_I2C_COMBINED_FMT = 0x02,
        AA_I2C_NO_STOP = 0x04,
        AA_I2C_SIZED_READ = 0x10,  //!< I2C read with size in first read byte
        AA_I2C_SIZED_READ_EXTRA1 = 0x20   //!< I2C read with first-byte size + 1
    };


    /// <summary>
    /// A nonzero value describes the bus outcome of an I2C transfer.
    /// </summary>
    public enum AardvarkI2cStatus
    {
        AA_I2C_STATUS_OK = 0,             //!< Success
        AA_I2C_STATUS_BUS_ERROR = 1,      //!< Master had bus error or collision
        AA_I2C_STATUS_SLA_ACK = 2,        //!< Slave addr (or 1st 10-bit addr byte) acked
        AA_I2C_STATUS_SLA_NACK = 3,       //!< Slave addr (or 1st 10-bit addr byte) was nacked
        AA_I2C_STATUS_DATA_NACK = 4,      //!< Data byte sent by master was nacked
        AA_I2C_STATUS_ARB_LOST = 5,       //!< Lost bus arbitration to another master
        AA_I2C_STATUS_BUS_LOCKED = 6,     //!< I2C bus locked from stalling
        AA_I2C_STATUS_LAST_DATA_ACK = 7   //!< Last data byte was acked (optional)
    };

}
