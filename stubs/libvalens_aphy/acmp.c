/* Stand-in for the native APhy SDK (libvalens_aphy): I2C adapters, ACMP register, FIFO and EEPROM
 * access, and the native FIFO API, over the chip in chip.c.
 *
 * The only adapter is /dev/i2c-1; the chip answers at 0x28 (logical == physical), any other ACMP
 * address gets no acknowledge. Raw I2C to the chip reaches its register file byte-wise through a
 * 16-bit address pointer (write: 2 address bytes, then data; read: from the pointer on); the
 * *_regs calls take the address and value sizes they are given. */
#include "aphy.h"

#include <stdlib.h>
#include <string.h>

enum kind { ADAPTER = 1, ACMP, EEPROM, NATIVE };

struct handle {
    struct handle *next;
    int kind, refs;
    uint8_t logical, physical, eeprom, mode;
    uint16_t rate;
};

struct i2c_adapter_info { /* I2cAdapterInfo */
    char name[256];
    uint32_t id;
    uint32_t is_used;
};

struct reg_info { /* RegInfo */
    uint32_t address, mask, value;
};

struct i2c_reg_info { /* I2cRegInfo */
    uint32_t address, value;
};

static struct handle *handles;
static uint16_t raw_pointer;
static uint8_t fifo_out[0x4000]; /* the chip's FIFO towards the host */
static size_t fifo_length;

static struct handle *find(void *h, int kind)
{
    for (struct handle *p = handles; p; p = p->next)
        if (p == h && p->kind == kind)
            return p;
    return NULL;
}

static int known_bus(const char *dev)
{
    if (dev && strcmp(dev, CHIP_BUS_NAME) == 0)
        return 1;
    sdk_log('e', "I2C adapter \"%s\" does not exist.", dev ? dev : "(null)");
    return 0;
}

static struct handle *add(int kind, uint8_t logical, uint8_t physical)
{
    struct handle *h = calloc(1, sizeof(*h));
    h->kind = kind;
    h->refs = 1;
    h->logical = logical;
    h->physical = physical;
    h->next = handles;
    handles = h;
    return h;
}

static void drop(struct handle *h)
{
    for (struct handle **p = &handles; *p; p = &(*p)->next)
        if (*p == h) {
            *p = h->next;
            free(h);
            return;
        }
}

void acmp_release_all(void)
{
    while (handles)
        drop(handles);
    fifo_length = 0;
}

static int present(const struct handle *h)
{
    if (h->logical == CHIP_I2C_ADDR && h->physical == CHIP_I2C_ADDR)
        return 1;
    sdk_log('w', "No acknowledge from ACMP device %02X-%02X.", h->logical, h->physical);
    return 0;
}

/* ---- I2C adapters ---- */

API uint16_t i2c_get_available_adapters_info(struct i2c_adapter_info *adapters, uint32_t max_count, uint32_t *count)
{
    if (!count || (!adapters && max_count))
        return NATIVE_INVALID_ARGUMENT;
    lib_lock();
    *count = 0;
    if (max_count > 0) {
        memset(&adapters[0], 0, sizeof(adapters[0]));
        strcpy(adapters[0].name, CHIP_BUS_NAME);
        adapters[0].id = CHIP_BUS_ID;
        for (struct handle *p = handles; p; p = p->next)
            adapters[0].is_used |= p->kind == ADAPTER;
        *count = 1;
    }
    lib_unlock();
    return NATIVE_SUCCESS;
}

API void *i2c_get_or_create_adapter(const char *dev, uint16_t rate_khz, uint16_t *status)
{
    struct handle *h = NULL;
    lib_lock();
    if (known_bus(dev)) {
        for (struct handle *p = handles; p && !h; p = p->next)
            if (p->kind == ADAPTER)
                h = p;
        if (h)
            h->refs++;
        else
            h = add(ADAPTER, 0, 0);
        /* 0 leaves the bus at its own rate, 400 kHz. */
        if (rate_khz || !h->rate)
            h->rate = rate_khz ? rate_khz : 400;
    }
    *status = h ? NATIVE_SUCCESS : NATIVE_ADAPTER_OPEN_FAILED;
    lib_unlock();
    return h;
}

API uint16_t i2c_destroy_adapter(void *handle)
{
    lib_lock();
    struct handle *h = find(handle, ADAPTER);
    if (h && --h->refs == 0)
        drop(h);
    lib_unlock();
    return h ? NATIVE_SUCCESS : NATIVE_INVALID_ARGUMENT;
}

API uint16_t i2c_get_baudrate(void *handle, uint16_t *rate_khz)
{
    lib_lock();
    struct handle *h = find(handle, ADAPTER);
    if (h)
        *rate_khz = h->rate;
    lib_unlock();
    return h ? NATIVE_SUCCESS : NATIVE_INVALID_ARGUMENT;
}

static uint16_t raw_check(void *handle, uint8_t address)
{
    if (!find(handle, ADAPTER))
        return NATIVE_INVALID_ARGUMENT;
    if (address != CHIP_I2C_ADDR) {
        sdk_log('w', "No acknowledge from I2C device %02X.", address);
        return NATIVE_ADAPTER_IO_FAILED;
    }
    return NATIVE_SUCCESS;
}

static void raw_write(const uint8_t *data, uint16_t length)
{
    if (length < 2)
        return;
    raw_pointer = (uint16_t)(data[0] << 8 | data[1]);
    for (uint16_t i = 2; i < length; i++)
        chip_write_byte(raw_pointer++, data[i]);
}

static void raw_read(uint8_t *data, uint16_t length)
{
    for (uint16_t i = 0; i < length; i++)
        data[i] = chip_read_byte(raw_pointer++);
}

API uint16_t i2c_adapter_write(void *handle, uint8_t address, const uint8_t *data, uint16_t length)
{
    lib_lock();
    uint16_t status = raw_check(handle, address);
    if (status == NATIVE_SUCCESS)
        raw_write(data, length);
    lib_unlock();
    return status;
}

API uint16_t i2c_adapter_read(void *handle, uint8_t address, uint8_t *data, uint16_t length)
{
    lib_lock();
    uint16_t status = raw_check(handle, address);
    if (status == NATIVE_SUCCESS)
        raw_read(data, length);
    lib_unlock();
    return status;
}

API uint16_t i2c_adapter_write_read(void *handle, uint8_t address, const uint8_t *out, uint16_t out_length,
                                    uint8_t *in, uint16_t in_length)
{
    lib_lock();
    uint16_t status = raw_check(handle, address);
    if (status == NATIVE_SUCCESS) {
        raw_write(out, out_length);
        raw_read(in, in_length);
    }
    lib_unlock();
    return status;
}

API uint16_t i2c_adapter_write_read_err_is_possible(void *handle, uint8_t address, const uint8_t *out,
                                                    uint16_t out_length, uint8_t *in, uint16_t in_length)
{
    return i2c_adapter_write_read(handle, address, out, out_length, in, in_length);
}

static uint16_t regs_check(void *handle, uint8_t slave, uint8_t address_size, uint8_t value_size)
{
    if (address_size < 1 || address_size > 4 || value_size < 1 || value_size > 4)
        return NATIVE_INVALID_ARGUMENT;
    return raw_check(handle, slave);
}

static uint32_t regs_address(uint32_t address, uint8_t address_size)
{
    return address_size == 4 ? address : address & ((1u << (8 * address_size)) - 1);
}

API uint16_t i2c_adapter_read_regs(void *handle, uint8_t slave, uint8_t address_size, uint8_t value_size,
                                   struct i2c_reg_info *regs, uint32_t count)
{
    lib_lock();
    uint16_t status = regs_check(handle, slave, address_size, value_size);
    for (uint32_t i = 0; status == NATIVE_SUCCESS && i < count; i++) {
        uint32_t address = regs_address(regs[i].address, address_size), value = 0;
        for (uint8_t b = 0; b < value_size; b++)
            value = value << 8 | chip_read_byte(address + b);
        regs[i].value = value;
    }
    lib_unlock();
    return status;
}

API uint16_t i2c_adapter_write_regs(void *handle, uint8_t slave, uint8_t address_size, uint8_t value_size,
                                    const struct i2c_reg_info *regs, uint32_t count)
{
    lib_lock();
    uint16_t status = regs_check(handle, slave, address_size, value_size);
    for (uint32_t i = 0; status == NATIVE_SUCCESS && i < count; i++) {
        uint32_t address = regs_address(regs[i].address, address_size);
        for (uint8_t b = 0; b < value_size; b++)
            chip_write_byte(address + b, (uint8_t)(regs[i].value >> (8 * (value_size - 1 - b))));
    }
    lib_unlock();
    return status;
}

/* ---- ACMP ---- */

API void *acmp_get_or_create(const char *dev, uint8_t logical, uint8_t physical, uint16_t rate, uint8_t mode)
{
    struct handle *h = NULL;
    lib_lock();
    if (known_bus(dev)) {
        for (struct handle *p = handles; p && !h; p = p->next)
            if (p->kind == ACMP && p->logical == logical && p->physical == physical)
                h = p;
        if (h)
            h->refs++;
        else
            h = add(ACMP, logical, physical);
        h->rate = rate;
        h->mode = mode;
    }
    lib_unlock();
    return h;
}

API void *acmp_get_or_create_auto(const char *dev, uint8_t logical, uint8_t physical, uint16_t rate)
{
    return acmp_get_or_create(dev, logical, physical, rate, 0 /* ACMP_M2 */);
}

API void acmp_destroy(void *handle)
{
    lib_lock();
    struct handle *h = find(handle, ACMP);
    if (h && --h->refs == 0)
        drop(h);
    lib_unlock();
}

/* Takes the lock; on success the caller works on the chip and unlocks. */
static uint16_t acmp_begin(void *handle, uint32_t aligned_address)
{
    lib_lock();
    struct handle *h = find(handle, ACMP);
    uint16_t status = !h || (aligned_address & 3) ? NATIVE_INVALID_ARGUMENT
                      : present(h)                ? NATIVE_SUCCESS
                                                  : NATIVE_ADAPTER_IO_FAILED;
    if (status != NATIVE_SUCCESS)
        lib_unlock();
    return status;
}

API uint16_t acmp_read_rif_reg(void *handle, uint32_t address, uint32_t *data)
{
    uint16_t status = acmp_begin(handle, address);
    if (status == NATIVE_SUCCESS) {
        *data = chip_read(address);
        lib_unlock();
    }
    return status;
}

API uint16_t acmp_write_rif_reg(void *handle, uint32_t address, uint32_t data)
{
    uint16_t status = acmp_begin(handle, address);
    if (status == NATIVE_SUCCESS) {
        chip_write(address, data);
        lib_unlock();
    }
    return status;
}

API uint16_t acmp_read_rif_registers(void *handle, struct reg_info *regs, uint32_t count)
{
    uint16_t status = acmp_begin(handle, 0);
    if (status != NATIVE_SUCCESS)
        return status;
    for (uint32_t i = 0; i < count && status == NATIVE_SUCCESS; i++)
        if (regs[i].address & 3)
            status = NATIVE_INVALID_ARGUMENT;
        else
            regs[i].value = chip_read(regs[i].address);
    lib_unlock();
    return status;
}

API uint16_t acmp_read_acmd_reg(void *handle, uint16_t address, uint32_t *data)
{
    return acmp_read_rif_reg(handle, ACMD_BASE + address, data);
}

API uint16_t acmp_write_acmd_reg(void *handle, uint16_t address, uint32_t data)
{
    return acmp_write_rif_reg(handle, ACMD_BASE + address, data);
}

API uint16_t acmp_read(void *handle, uint32_t address, uint32_t size, uint8_t *data)
{
    uint16_t status = acmp_begin(handle, 0);
    if (status == NATIVE_SUCCESS) {
        for (uint32_t i = 0; i < size; i++)
            data[i] = chip_read_byte(address + i);
        lib_unlock();
    }
    return status;
}

API uint16_t acmp_write(void *handle, uint32_t address, uint32_t size, const uint8_t *data)
{
    uint16_t status = acmp_begin(handle, 0);
    if (status == NATIVE_SUCCESS) {
        for (uint32_t i = 0; i < size; i++)
            chip_write_byte(address + i, data[i]);
        lib_unlock();
    }
    return status;
}

API uint16_t acmp_read_acmd(void *handle, uint16_t address, uint32_t size, uint8_t *data)
{
    return acmp_read(handle, ACMD_BASE + address, size, data);
}

API uint16_t acmp_write_acmd(void *handle, uint16_t address, uint32_t size, const uint8_t *data)
{
    return acmp_write(handle, ACMD_BASE + address, size, data);
}

static uint16_t fifo_status(int code)
{
    return code == FIFO_EXCHANGE_SUCCESS_E            ? NATIVE_SUCCESS
           : code == FIFO_EXCHANGE_RESPONSE_TIMEOUT_E ? NATIVE_WAIT_FOR_RESPONSE_FAILED
                                                      : NATIVE_ADAPTER_IO_FAILED;
}

/* One write carries one VCP request to the firmware; its reply queues in the FIFO towards the
 * host, where acmp_read_fifo takes it. The FIFO register address selects nothing more. */
API uint16_t acmp_write_fifo(void *handle, uint32_t address, uint32_t size, const uint8_t *data)
{
    (void)address;
    uint16_t status = acmp_begin(handle, 0);
    if (status == NATIVE_SUCCESS) {
        size_t n = 0;
        status = fifo_status(chip_vcp(data, size, fifo_out + fifo_length, sizeof(fifo_out) - fifo_length, &n));
        if (status == NATIVE_SUCCESS)
            fifo_length += n;
        lib_unlock();
    }
    return status;
}

API uint16_t acmp_read_fifo(void *handle, uint32_t address, uint32_t size, uint8_t *data)
{
    (void)address;
    uint16_t status = acmp_begin(handle, 0);
    if (status == NATIVE_SUCCESS) {
        if (size > fifo_length)
            status = NATIVE_WAIT_FOR_RESPONSE_FAILED;
        else {
            memcpy(data, fifo_out, size);
            memmove(fifo_out, fifo_out + size, fifo_length - size);
            fifo_length -= size;
        }
        lib_unlock();
    }
    return status;
}

API uint16_t run_sw_warm_reset_va70xx(void *handle)
{
    uint16_t status = acmp_begin(handle, 0);
    if (status == NATIVE_SUCCESS) {
        chip_reset();
        fifo_length = 0;
        sdk_log('i', "Chip %02X warm reset.", CHIP_I2C_ADDR);
        lib_unlock();
    }
    return status;
}

/* ---- EEPROM on the chip's I2C master ---- */

API void *va7031_acmp_create_eeprom(const char *dev, uint8_t logical, uint8_t physical, uint8_t eeprom, uint16_t rate)
{
    struct handle *h = NULL;
    lib_lock();
    if (known_bus(dev)) {
        h = add(EEPROM, logical, physical);
        h->eeprom = eeprom;
        h->rate = rate;
    }
    lib_unlock();
    return h;
}

static uint8_t eeprom_begin(void *handle, struct handle **out)
{
    lib_lock();
    struct handle *h = *out = find(handle, EEPROM);
    uint8_t status = !h                                           ? CYLETRA_ERR_EEPROM_INVALID_ARGUMENT
                     : !present(h) || h->eeprom != EEPROM_I2C_ADDR ? CYLETRA_ERR_I2C_MASTER_NACK_RECEIVED
                                                                  : CYLETRA_SUCCESS;
    if (status != CYLETRA_SUCCESS)
        lib_unlock();
    return status;
}

API uint8_t va7031_acmp_init_eeprom(void *handle)
{
    struct handle *h;
    uint8_t status = eeprom_begin(handle, &h);
    if (status == CYLETRA_SUCCESS)
        lib_unlock();
    return status;
}

API void va7031_acmp_destroy_eeprom(void *handle)
{
    lib_lock();
    struct handle *h = find(handle, EEPROM);
    if (h)
        drop(h);
    lib_unlock();
}

API uint8_t va7031_acmp_read_eeprom(void *handle, uint32_t address, uint8_t *data, uint32_t size)
{
    struct handle *h;
    uint8_t status = eeprom_begin(handle, &h);
    if (status == CYLETRA_SUCCESS) {
        if (address > EEPROM_SIZE || size > EEPROM_SIZE - address)
            status = CYLETRA_ERR_EEPROM_INVALID_BUF_SIZE;
        else
            memcpy(data, chip_eeprom() + address, size);
        lib_unlock();
    }
    return status;
}

API uint8_t va7031_acmp_write_eeprom(void *handle, uint32_t address, const uint8_t *data, uint32_t size)
{
    struct handle *h;
    uint8_t status = eeprom_begin(handle, &h);
    if (status == CYLETRA_SUCCESS) {
        if (size > EEPROM_PAGE || address > EEPROM_SIZE || size > EEPROM_SIZE - address)
            status = CYLETRA_ERR_EEPROM_INVALID_BUF_SIZE;
        else
            memcpy(chip_eeprom() + address, data, size);
        lib_unlock();
    }
    return status;
}

/* ---- native FIFO API: init and destroy flush the chip's FIFO ---- */

API void *aphy_native_create(const char *i2c_dev, uint8_t logical, uint8_t physical, uint16_t i2c_rate,
                             const char *spi_dev, uint16_t spi_rate)
{
    (void)spi_dev;
    (void)spi_rate;
    struct handle *h = NULL;
    lib_lock();
    if (known_bus(i2c_dev)) {
        h = add(NATIVE, logical, physical);
        h->rate = i2c_rate;
    }
    lib_unlock();
    return h;
}

API void aphy_native_destroy(void *handle)
{
    lib_lock();
    struct handle *h = find(handle, NATIVE);
    if (h)
        drop(h);
    lib_unlock();
}

API int32_t va70xx_native_fifo_init(void *handle)
{
    lib_lock();
    struct handle *h = find(handle, NATIVE);
    int32_t status = !h ? NATIVE_INVALID_ARGUMENT : !present(h) ? NATIVE_ADAPTER_IO_FAILED : NATIVE_SUCCESS;
    if (status == NATIVE_SUCCESS)
        fifo_length = 0;
    lib_unlock();
    return status;
}

API void va70xx_native_fifo_destroy(void *handle)
{
    lib_lock();
    if (find(handle, NATIVE))
        fifo_length = 0;
    lib_unlock();
}

API int32_t va70xx_native_fifo_exchange(void *handle, const uint8_t *request, uint32_t request_size, uint8_t *response,
                                        uint32_t response_capacity, uint32_t *response_size)
{
    if (!request || !request_size || !response || !response_size)
        return FIFO_EXCHANGE_INVALID_ARGS_E;
    lib_lock();
    struct handle *h = find(handle, NATIVE);
    int32_t code = !h ? FIFO_EXCHANGE_INVALID_ARGS_E : !present(h) ? FIFO_EXCHANGE_IO_ERROR_E : FIFO_EXCHANGE_SUCCESS_E;
    if (code == FIFO_EXCHANGE_SUCCESS_E) {
        size_t n = 0;
        code = chip_vcp(request, request_size, response, response_capacity, &n);
        *response_size = code == FIFO_EXCHANGE_SUCCESS_E ? (uint32_t)n : 0;
    }
    lib_unlock();
    return code;
}
