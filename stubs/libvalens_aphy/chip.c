/* Stand-in for the native APhy SDK (libvalens_aphy): the chip behind it, one VA7044-like device.
 *
 * Its RIF register file is a word map (unwritten words read 0), seen byte-wise big-endian, as
 * Privito's ByteConverter lays words out; ACMD offsets are the RIF words from 0x90050000 up. The
 * EEPROM on its I2C master starts erased (0xFF). State lives in this process, or, when
 * VALENS_APHY_STATE names a file, in that file, so every program using the stand-in sees one chip
 * that keeps what was written across runs, as hardware would.
 *
 * The VCP requests the FIFO carries are answered by the chip's firmware, which this library does
 * not repeat: it hands each request, in a RIF frame, to the stand-in chip's serial link named by
 * VALENS_APHY_CHIP_TTY (stubs/ChipSim) and returns the VCP reply that comes back. So the VCP and
 * HIF layouts are known on one side only, the one built on the project's own declarations, and the
 * flash that programming through the FIFO erases, burns and verifies (CydaLio APHYERASE/APHYBURN/
 * APHYVERIFY, an image for the VA7044 taken as plain bytes) is that chip's flash, reached with its
 * EPROM leaf; bank 255 is the whole flash. */
#include "aphy.h"

#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/mman.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

#define STATE_MAGIC 0x41504859u
#define MAX_REGS 16384
#define RIF_ESC 0x1B
#define RIF_END 0xB0
#define RIF_VCP 0xA2
#define VCP_TIMEOUT_MS 3000

struct chip_state {
    uint32_t magic;
    uint32_t count;
    uint32_t address[MAX_REGS];
    uint32_t value[MAX_REGS];
    uint8_t eeprom[EEPROM_SIZE];
};

/* Reset values: the identity and state registers discovery reads (008 Regs, addresses as 008
 * RegAddresses declares them for the VA70xx chips). BndCfgReg holds the product code (015
 * ProductCodes) in bits 16..23; EfuseReg (EFUSE_VA70XX) the product code in bits 0..7 and the
 * revision in 8..15; FirmwareInfoReg and FirmwareInfoExReg the two words of 015's FirmwareInfo
 * layout (product code, flags with bit 1 full firmware, major, minor; patch, revision, bank, family
 * flags); 0x80000F0C is the device state (DeviceStateEnum DEV_OPERATIONAL_STATE). */
static const uint32_t reset_values[][2] = {
    {0x80000000u, PRODUCT_CODE_VA7044 << 16},
    {0x80001000u, 0x0100u | PRODUCT_CODE_VA7044},
    {FW_INFO_REG, (uint32_t)PRODUCT_CODE_VA7044 << 24 | 0x02u << 16 | 1u << 8 | 2u},
    {FW_INFO_EX_REG, 3u << 24 | 1u << 8},
    {0x80000F0Cu, 3},
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t wake = PTHREAD_COND_INITIALIZER;
static struct chip_state *chip;
static int state_fd = -1;
static int peer_fd = -1;

static void chip_open(void)
{
    const char *path = getenv("VALENS_APHY_STATE");
    if (path && *path) {
        state_fd = open(path, O_RDWR | O_CREAT, 0600);
        if (state_fd >= 0 && ftruncate(state_fd, sizeof(struct chip_state)) == 0)
            chip = mmap(NULL, sizeof(struct chip_state), PROT_READ | PROT_WRITE, MAP_SHARED, state_fd, 0);
        if (chip == MAP_FAILED || chip == NULL) {
            sdk_log('e', "Chip state file %s can not be used (%s); the chip lives in this process.", path, strerror(errno));
            chip = NULL;
            if (state_fd >= 0)
                close(state_fd);
            state_fd = -1;
        }
    }
    if (chip == NULL)
        chip = calloc(1, sizeof(struct chip_state));
    if (state_fd >= 0)
        flock(state_fd, LOCK_EX);
    if (chip->magic != STATE_MAGIC) {
        memset(chip->eeprom, 0xFF, EEPROM_SIZE);
        chip_reset();
        chip->magic = STATE_MAGIC;
    }
    if (state_fd >= 0)
        flock(state_fd, LOCK_UN);
}

void lib_lock(void)
{
    pthread_mutex_lock(&lock);
    if (chip == NULL)
        chip_open();
    if (state_fd >= 0)
        flock(state_fd, LOCK_EX);
}

void lib_unlock(void)
{
    if (state_fd >= 0)
        flock(state_fd, LOCK_UN);
    pthread_mutex_unlock(&lock);
}

/* Waits up to ms for lib_wake, the state file unlocked meanwhile. */
void lib_wait(long ms)
{
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    ts.tv_sec += ms / 1000;
    ts.tv_nsec += (ms % 1000) * 1000000L;
    if (ts.tv_nsec >= 1000000000L) {
        ts.tv_sec++;
        ts.tv_nsec -= 1000000000L;
    }
    if (state_fd >= 0)
        flock(state_fd, LOCK_UN);
    pthread_cond_timedwait(&wake, &lock, &ts);
    if (state_fd >= 0)
        flock(state_fd, LOCK_EX);
}

void lib_wake(void)
{
    pthread_cond_broadcast(&wake);
}

long lib_now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000L + ts.tv_nsec / 1000000L;
}

/* A warm reset: registers go back to their reset values; the EEPROM keeps its content. */
void chip_reset(void)
{
    chip->count = 0;
    for (size_t i = 0; i < sizeof(reset_values) / sizeof(reset_values[0]); i++)
        chip_write(reset_values[i][0], reset_values[i][1]);
}

uint32_t chip_read(uint32_t address)
{
    for (uint32_t i = 0; i < chip->count; i++)
        if (chip->address[i] == address)
            return chip->value[i];
    return 0;
}

void chip_write(uint32_t address, uint32_t value)
{
    /* FuSa range registers: the chip copies the ranges at once and clears the copy-done request
     * bits 31..30 that the host polls (AcmpApiExtensions.LockUnlock). */
    if (address == 0x90000004u || address == 0x90000014u)
        value &= 0x3FFFFFFFu;
    uint32_t i = 0;
    while (i < chip->count && chip->address[i] != address)
        i++;
    if (i == chip->count) {
        if (chip->count == MAX_REGS) {
            sdk_log('e', "Register file full; write of 0x%08X dropped.", address);
            return;
        }
        chip->count++;
        chip->address[i] = address;
    }
    chip->value[i] = value;
}

uint8_t chip_read_byte(uint32_t address)
{
    return (uint8_t)(chip_read(address & ~3u) >> (8 * (3 - (address & 3))));
}

void chip_write_byte(uint32_t address, uint8_t value)
{
    uint32_t shift = 8 * (3 - (address & 3));
    uint32_t word = chip_read(address & ~3u) & ~(0xFFu << shift);
    chip_write(address & ~3u, word | ((uint32_t)value << shift));
}

uint8_t *chip_eeprom(void)
{
    return chip->eeprom;
}

/* RIF frame: ESC type payload ESC END, each ESC in the payload doubled (014 RifSerializer). */
size_t rif_serialize(uint8_t type, const uint8_t *payload, size_t length, uint8_t *out)
{
    size_t n = 0;
    out[n++] = RIF_ESC;
    out[n++] = type;
    for (size_t i = 0; i < length; i++) {
        if (payload[i] == RIF_ESC)
            out[n++] = RIF_ESC;
        out[n++] = payload[i];
    }
    out[n++] = RIF_ESC;
    out[n++] = RIF_END;
    return n;
}

static int rif_type(uint8_t b)
{
    return b >= 0xA1 && b <= 0xAF;
}

/* Walks data as 014 RifParser does; returns 1 when a whole frame of the type is found, 0 when
 * none is complete yet, -1 when its payload does not fit. */
int rif_find(const uint8_t *data, size_t length, uint8_t type, uint8_t *out, size_t capacity, size_t *out_length)
{
    enum { IDLE, ESC_IDLE, MSG, ESC_MSG } state = IDLE;
    uint8_t current = 0;
    size_t n = 0;
    for (size_t i = 0; i < length; i++) {
        uint8_t b = data[i];
        switch (state) {
        case IDLE:
            state = b == RIF_ESC ? ESC_IDLE : IDLE;
            break;
        case ESC_IDLE:
            if (rif_type(b)) {
                current = b;
                n = 0;
                state = MSG;
            } else
                state = IDLE;
            break;
        case MSG:
            if (b == RIF_ESC)
                state = ESC_MSG;
            else if (current == type && n++ < capacity)
                out[n - 1] = b;
            break;
        case ESC_MSG:
            if (b == RIF_END) {
                if (current == type) {
                    *out_length = n;
                    return n <= capacity ? 1 : -1;
                }
                state = IDLE;
            } else if (b == RIF_ESC) {
                if (current == type && n++ < capacity)
                    out[n - 1] = b;
                state = MSG;
            } else if (rif_type(b)) {
                current = b;
                n = 0;
                state = MSG;
            } else
                state = IDLE;
            break;
        }
    }
    return 0;
}

static int peer_open(void)
{
    const char *path = getenv("VALENS_APHY_CHIP_TTY");
    struct termios tio;
    if (!path || !*path) {
        sdk_log('e', "No chip firmware answers the FIFO: VALENS_APHY_CHIP_TTY is not set.");
        return -1;
    }
    peer_fd = open(path, O_RDWR | O_NOCTTY);
    if (peer_fd < 0) {
        sdk_log('e', "Chip firmware link %s can not be opened: %s.", path, strerror(errno));
        return -1;
    }
    if (tcgetattr(peer_fd, &tio) == 0) {
        cfmakeraw(&tio);
        tcsetattr(peer_fd, TCSANOW, &tio);
    }
    tcflush(peer_fd, TCIOFLUSH);
    return 0;
}

static void peer_close(void)
{
    close(peer_fd);
    peer_fd = -1;
}

int chip_vcp(const uint8_t *request, size_t length, uint8_t *reply, size_t capacity, size_t *reply_length)
{
    if (peer_fd < 0 && peer_open() < 0)
        return FIFO_EXCHANGE_IO_ERROR_E;

    uint8_t *frame = malloc(2 * length + 4);
    size_t n = rif_serialize(RIF_VCP, request, length, frame), sent = 0;
    while (sent < n) {
        ssize_t w = write(peer_fd, frame + sent, n - sent);
        if (w < 0 && errno == EINTR)
            continue;
        if (w <= 0) {
            free(frame);
            sdk_log('e', "Writing to the chip firmware link failed: %s.", strerror(errno));
            peer_close();
            return FIFO_EXCHANGE_IO_ERROR_E;
        }
        sent += (size_t)w;
    }
    free(frame);

    size_t size = 2 * capacity + 4096, got = 0;
    uint8_t *input = malloc(size);
    long deadline = lib_now_ms() + VCP_TIMEOUT_MS;
    int result = FIFO_EXCHANGE_RESPONSE_TIMEOUT_E;
    for (long left; (left = deadline - lib_now_ms()) > 0;) {
        struct pollfd p = {peer_fd, POLLIN, 0};
        if (poll(&p, 1, (int)left) <= 0)
            continue;
        ssize_t r = read(peer_fd, input + got, size - got);
        if (r <= 0) {
            if (r < 0 && errno == EINTR)
                continue;
            sdk_log('e', "Reading from the chip firmware link failed.");
            peer_close();
            result = FIFO_EXCHANGE_IO_ERROR_E;
            break;
        }
        got += (size_t)r;
        int found = rif_find(input, got, RIF_VCP, reply, capacity, reply_length);
        if (found != 0 || got == size) {
            result = found == 1 ? FIFO_EXCHANGE_SUCCESS_E : FIFO_EXCHANGE_IO_ERROR_E;
            break;
        }
    }
    free(input);
    if (result == FIFO_EXCHANGE_RESPONSE_TIMEOUT_E)
        sdk_log('w', "The chip firmware did not answer a VCP request within %d ms.", VCP_TIMEOUT_MS);
    return result;
}
