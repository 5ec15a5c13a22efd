/* Stand-in for the native APhy SDK (libvalens_aphy): the declarations shared by the stand-in's
 * files. The codes below are the values 014 declares (NativeStatusEnum, CyletraReturnEnum,
 * FifoExchangeCodeEnum, AppTransportStatusEnum, HostCmdEnum, HostStatusEnum, ...). */
#ifndef APHY_STUB_H
#define APHY_STUB_H

#include <stddef.h>
#include <stdint.h>

#define API __attribute__((visibility("default")))

/* NativeStatusEnum : ushort */
#define NATIVE_SUCCESS 0
#define NATIVE_ADAPTER_OPEN_FAILED (1 << 2)
#define NATIVE_ADAPTER_IO_FAILED (1 << 3)
#define NATIVE_INVALID_ARGUMENT (1 << 11)
#define NATIVE_WAIT_FOR_RESPONSE_FAILED (1 << 13)
/* CyletraReturnEnum : byte */
#define CYLETRA_SUCCESS 0
#define CYLETRA_ERR_EEPROM_INVALID_ARGUMENT 1
#define CYLETRA_ERR_EEPROM_INVALID_BUF_SIZE 3
#define CYLETRA_ERR_I2C_MASTER_NACK_RECEIVED 5
/* FifoExchangeCodeEnum : int */
#define FIFO_EXCHANGE_SUCCESS_E 0
#define FIFO_EXCHANGE_INVALID_ARGS_E 1
#define FIFO_EXCHANGE_IO_ERROR_E 3
#define FIFO_EXCHANGE_RESPONSE_TIMEOUT_E 4

/* The one chip: a VA7044 at I2C address 0x28 (DiscoveringOptions.AcmpAddressVa7044, logical ==
 * physical) on the only adapter, /dev/i2c-1, with a 128 KiB EEPROM at 0x50 on its I2C master
 * (the size AcmpVa7031ProgrammingApi dumps, the address it defaults to). */
#define CHIP_BUS_NAME "/dev/i2c-1"
#define CHIP_BUS_ID 1
#define CHIP_I2C_ADDR 0x28
#define PRODUCT_CODE_VA7044 0xC3 /* 015 ProductCodes: ChipType.Va7044 */
#define FW_INFO_REG 0x80000F44u /* 008 RegAddresses.FIRMWARE_INFO_VA70XX */
#define FW_INFO_EX_REG 0x9004002Cu /* 008 RegAddresses.FIRMWARE_INFO_EX_VA7044 */
#define EEPROM_I2C_ADDR 0x50
#define EEPROM_SIZE 0x20000
#define EEPROM_PAGE 256
#define ACMD_BASE 0x90050000u /* AcmdRegAddresses.Map: ACMD offset = RIF address - 0x90050000 */

/* chip.c: the chip's state; call these with the library lock held. */
void lib_lock(void);
void lib_unlock(void);
void lib_wait(long ms);
void lib_wake(void);
long lib_now_ms(void);
uint32_t chip_read(uint32_t address);
void chip_write(uint32_t address, uint32_t value);
uint8_t chip_read_byte(uint32_t address);
void chip_write_byte(uint32_t address, uint8_t value);
uint8_t *chip_eeprom(void);
void chip_reset(void);
/* Hands one VCP request to the chip's firmware and gives back its VCP reply; returns a
 * FifoExchangeCodeEnum value. */
int chip_vcp(const uint8_t *request, size_t length, uint8_t *reply, size_t capacity, size_t *reply_length);
size_t rif_serialize(uint8_t type, const uint8_t *payload, size_t length, uint8_t *out);
/* Finds the first RIF frame of the given type in data; its unescaped payload goes to out. */
int rif_find(const uint8_t *data, size_t length, uint8_t type, uint8_t *out, size_t capacity, size_t *out_length);

/* sdk.c: set by privito_aphy_init; a non-blocking app transport receive does not wait. */
extern int sdk_nonblocking;
/* sdk.c: the SDK's own log (severity letters e w i d t). */
void sdk_log(char severity, const char *format, ...) __attribute__((format(printf, 2, 3)));

/* acmp.c / app.c: release every handle when the SDK is destroyed. */
void acmp_release_all(void);
void app_release_all(void);

#endif
