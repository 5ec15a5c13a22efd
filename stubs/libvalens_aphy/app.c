/* Stand-in for the native APhy SDK (libvalens_aphy): the APhy app transport (app_transport_*) and
 * the VA7044 host app at the far end of it.
 *
 * The app listens on its static UDP port 20100 (CyletraProcIdEnum.PROC_VA7044) as device 0, on
 * whatever host is named; a datagram to any other port is lost, as UDP to a closed port is.
 * Frames are 014's APhyAppMessageHeader (8 bytes: version|type, device, status, sequence, big-endian
 * payload id and length) and a payload; the app answers each command from the chip's state with
 * the same device, sequence and id. Payloads follow 008's APhy app command classes, codes are
 * 014's HostCmdEnum. FW_PROG_NEXT carries RIF-framed VCP requests into the chip's FIFO; the
 * firmware's reply comes back as a TX-FIFO-data event to clients registered for it. */
#include "aphy.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* AppTransportStatusEnum */
#define APP_TRANSPORT_SUCCESS 0
#define APP_TRANSPORT_INVALID_ARGS (1 << 0)
#define APP_TRANSPORT_RECEIVE_FAILED (1 << 3)
/* AppMsgTypeEnum */
#define APP_MSG_COMMAND 0
#define APP_MSG_EVENT 1
/* HostStatusEnum */
#define HOST_STATUS_SUCCESS 0
#define HOST_STATUS_FAIL 1
#define HOST_STATUS_FAIL_INV_INPUT 2
#define HOST_STATUS_FAIL_UNKN_CMD 3
#define HOST_STATUS_FAIL_NOT_READY 4
/* HostStateEnum */
#define HOST_INIT_STATE 2
#define HOST_OPERATIONAL_STATE 3
/* HostCmdEnum */
#define HOST_CLT_READY_CMD 0x00
#define HOST_READ_VERSION_CMD 0x02
#define HOST_REGISTER_EVENT_CMD 0x03
#define HOST_FW_PROG_INIT_I2C_CMD 0x05
#define HOST_FW_PROG_NEXT_CMD 0x06
#define HOST_FW_PROG_END_CMD 0x07
#define HOST_GET_STATES_CMD 0x09
#define HOST_FW_PROG_INIT_SPI_CMD 0x0E
#define HOST_READ_REGISTER 0x10
#define HOST_WRITE_REGISTER 0x11
#define HOST_READ_ACMD 0x14
#define HOST_WRITE_ACMD 0x15
#define HOST_GET_TOPOLOGY 0x17
#define HOST_APHY_APPLY_PATCH 0x1B1
/* Va70xxEventEnum */
#define VA70XX_EVENT_TX_FIFO_DATA 5

#define APP_PORT 20100
#define APP_DEVICE 0
#define APP_VERSION "2.1.0"
#define MAX_PAYLOAD 4096
#define DEVICE_STATE_REG 0x80000F0Cu

struct message {
    struct message *next;
    uint32_t length;
    uint8_t bytes[];
};

struct transport {
    struct transport *next;
    char host[64];
    uint16_t port;
    int refs, fifo_open;
    uint32_t events; /* Va70xxEventBitmaskEnum: bit N for event N */
    struct message *head, *tail;
};

struct buffer {
    uint32_t length;
    uint8_t bytes[MAX_PAYLOAD + 16];
};

static struct transport *transports;
static int client_ready; /* the app turns operational once a client said it is ready */

static uint32_t be32(const uint8_t *p)
{
    return (uint32_t)p[0] << 24 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 8 | p[3];
}

static void put16(struct buffer *b, uint16_t v)
{
    b->bytes[b->length++] = (uint8_t)(v >> 8);
    b->bytes[b->length++] = (uint8_t)v;
}

static void put32(struct buffer *b, uint32_t v)
{
    put16(b, (uint16_t)(v >> 16));
    put16(b, (uint16_t)v);
}

static struct transport *find(void *handle)
{
    for (struct transport *t = transports; t; t = t->next)
        if (t == handle)
            return t;
    return NULL;
}

static void enqueue(struct transport *t, uint8_t type, uint8_t device, uint8_t status, uint8_t seq, uint16_t id,
                    const uint8_t *payload, uint32_t length)
{
    struct message *m = malloc(sizeof(*m) + 8 + length);
    m->next = NULL;
    m->length = 8 + length;
    m->bytes[0] = type & 0x0F;
    m->bytes[1] = device & 0x0F;
    m->bytes[2] = status & 0x0F;
    m->bytes[3] = seq;
    m->bytes[4] = (uint8_t)(id >> 8);
    m->bytes[5] = (uint8_t)id;
    m->bytes[6] = (uint8_t)(length >> 8);
    m->bytes[7] = (uint8_t)length;
    memcpy(m->bytes + 8, payload, length);
    if (t->tail)
        t->tail->next = m;
    else
        t->head = m;
    t->tail = m;
}

static void version_string(uint8_t type, char *out, size_t size)
{
    uint32_t fw = chip_read(FW_INFO_REG), ex = chip_read(FW_INFO_EX_REG);
    char fw_text[16];
    snprintf(fw_text, sizeof(fw_text), "%u.%u.%u", (fw >> 8) & 0xFF, fw & 0xFF, ex >> 24);
    /* ReadVersionCommand.VersionType: All 0, App 1, DriverLib 2, Driver 3, Fw 4 */
    if (type == 4)
        snprintf(out, size, "%s", fw_text);
    else if (type == 0)
        snprintf(out, size, "%s %s %s %s", APP_VERSION, APP_VERSION, APP_VERSION, fw_text);
    else
        snprintf(out, size, "%s", APP_VERSION);
}

/* Register lists: a count, then per register address, mask and value (RifRegCommand). */
static int reg_list_valid(const uint8_t *p, uint32_t n)
{
    if (n < 4 || (n - 4) / 12 != be32(p) || (n - 4) % 12)
        return 0;
    for (uint32_t i = 0; i < be32(p); i++)
        if (be32(p + 4 + 12 * i) & 3)
            return 0;
    return 1;
}

static uint8_t fifo_next(struct transport *t, const uint8_t *p, uint32_t n, struct buffer *out, struct buffer *event)
{
    static uint8_t request[MAX_PAYLOAD], reply[MAX_PAYLOAD];
    size_t request_length, reply_length;
    if (!t->fifo_open)
        return HOST_STATUS_FAIL_NOT_READY;
    if (rif_find(p, n, 0xA2, request, sizeof(request), &request_length) != 1)
        return HOST_STATUS_FAIL_INV_INPUT;
    if (chip_vcp(request, request_length, reply, (MAX_PAYLOAD - 4) / 2, &reply_length) != FIFO_EXCHANGE_SUCCESS_E)
        return HOST_STATUS_FAIL;
    put32(out, n);
    if (t->events & (1u << VA70XX_EVENT_TX_FIFO_DATA))
        event->length = (uint32_t)rif_serialize(0xA2, reply, reply_length, event->bytes);
    return HOST_STATUS_SUCCESS;
}

static uint8_t run_command(struct transport *t, uint16_t code, const uint8_t *p, uint32_t n, struct buffer *out,
                           struct buffer *event)
{
    switch (code) {
    case HOST_CLT_READY_CMD:
        client_ready = 1;
        put32(out, HOST_OPERATIONAL_STATE);
        return HOST_STATUS_SUCCESS;
    case HOST_READ_VERSION_CMD:
        if (n != 1)
            return HOST_STATUS_FAIL_INV_INPUT;
        version_string(p[0], (char *)out->bytes, 255);
        out->length = (uint32_t)strlen((char *)out->bytes) + 1;
        return HOST_STATUS_SUCCESS;
    case HOST_REGISTER_EVENT_CMD: /* enable byte, event bitmap */
        if (n != 5)
            return HOST_STATUS_FAIL_INV_INPUT;
        t->events = p[0] ? t->events | be32(p + 1) : t->events & ~be32(p + 1);
        return HOST_STATUS_SUCCESS;
    case HOST_FW_PROG_INIT_I2C_CMD:
    case HOST_FW_PROG_INIT_SPI_CMD:
        t->fifo_open = 1;
        return HOST_STATUS_SUCCESS;
    case HOST_FW_PROG_NEXT_CMD:
        return fifo_next(t, p, n, out, event);
    case HOST_FW_PROG_END_CMD:
        t->fifo_open = 0;
        return HOST_STATUS_SUCCESS;
    case HOST_GET_STATES_CMD:
        put32(out, client_ready ? HOST_OPERATIONAL_STATE : HOST_INIT_STATE);
        put32(out, client_ready ? HOST_OPERATIONAL_STATE : HOST_INIT_STATE);
        put32(out, chip_read(DEVICE_STATE_REG));
        return HOST_STATUS_SUCCESS;
    case HOST_READ_REGISTER:
        if (!reg_list_valid(p, n) || n > MAX_PAYLOAD)
            return HOST_STATUS_FAIL_INV_INPUT;
        put32(out, be32(p));
        for (uint32_t i = 0; i < be32(p); i++) {
            put32(out, be32(p + 4 + 12 * i));
            put32(out, be32(p + 8 + 12 * i));
            put32(out, chip_read(be32(p + 4 + 12 * i)));
        }
        return HOST_STATUS_SUCCESS;
    case HOST_WRITE_REGISTER:
        if (!reg_list_valid(p, n))
            return HOST_STATUS_FAIL_INV_INPUT;
        for (uint32_t i = 0; i < be32(p); i++)
            chip_write(be32(p + 4 + 12 * i), be32(p + 12 + 12 * i));
        return HOST_STATUS_SUCCESS;
    case HOST_READ_ACMD: /* count, address; reply count, address, values */
        if (n != 8 || be32(p) > (MAX_PAYLOAD - 8) / 4 || (be32(p + 4) & 3))
            return HOST_STATUS_FAIL_INV_INPUT;
        put32(out, be32(p));
        put32(out, be32(p + 4));
        for (uint32_t i = 0; i < be32(p); i++)
            put32(out, chip_read(ACMD_BASE + (uint16_t)be32(p + 4) + 4 * i));
        return HOST_STATUS_SUCCESS;
    case HOST_WRITE_ACMD: /* count, address, values */
        if (n < 8 || (n - 8) / 4 != be32(p) || (n - 8) % 4 || (be32(p + 4) & 3))
            return HOST_STATUS_FAIL_INV_INPUT;
        for (uint32_t i = 0; i < be32(p); i++)
            chip_write(ACMD_BASE + (uint16_t)be32(p + 4) + 4 * i, be32(p + 8 + 4 * i));
        return HOST_STATUS_SUCCESS;
    case HOST_GET_TOPOLOGY: /* reserved, cluster count; per cluster: VA7031 app count, VA7044 app */
        put16(out, 0);
        put16(out, 1);
        put16(out, 0);
        put16(out, APP_DEVICE);
        put16(out, t->port);
        return HOST_STATUS_SUCCESS;
    case HOST_APHY_APPLY_PATCH: /* port (0..3), element count, elements */
        return n >= 2 && p[0] < 4 && n == 2u + 4u * p[1] ? HOST_STATUS_SUCCESS : HOST_STATUS_FAIL_INV_INPUT;
    default:
        return HOST_STATUS_FAIL_UNKN_CMD;
    }
}

static void app_receive(struct transport *t, const uint8_t *data, uint32_t length)
{
    static struct buffer out, event;
    if (length < 8 || (data[0] & 0x0F) != APP_MSG_COMMAND)
        return; /* not a command frame: the app drops it */
    uint8_t device = data[1] & 0x0F, seq = data[3];
    uint16_t code = (uint16_t)(data[4] << 8 | data[5]);
    uint32_t payload_length = (uint32_t)(data[6] << 8 | data[7]);
    out.length = event.length = 0;
    uint8_t status = payload_length != length - 8 || device != APP_DEVICE
                         ? HOST_STATUS_FAIL_INV_INPUT
                         : run_command(t, code, data + 8, payload_length, &out, &event);
    if (status != HOST_STATUS_SUCCESS) {
        out.length = 0;
        sdk_log('w', "App command 0x%04X failed with host status %u.", code, status);
    }
    enqueue(t, APP_MSG_COMMAND, device, status, seq, code, out.bytes, out.length);
    if (event.length)
        enqueue(t, APP_MSG_EVENT, device, 0, 0, VA70XX_EVENT_TX_FIFO_DATA, event.bytes, event.length);
}

API void *app_transport_get_or_create(const char *host, uint16_t device_id, uint16_t udp_port, int32_t *status)
{
    (void)device_id;
    struct transport *t = NULL;
    if (!host || strlen(host) >= sizeof(t->host)) {
        *status = APP_TRANSPORT_INVALID_ARGS;
        return NULL;
    }
    lib_lock();
    for (t = transports; t && (t->port != udp_port || strcmp(t->host, host)); t = t->next)
        ;
    if (t)
        t->refs++;
    else {
        t = calloc(1, sizeof(*t));
        strcpy(t->host, host);
        t->port = udp_port;
        t->refs = 1;
        t->next = transports;
        transports = t;
    }
    lib_unlock();
    *status = APP_TRANSPORT_SUCCESS;
    return t;
}

API int32_t app_transport_send(void *handle, const uint8_t *data, uint32_t length)
{
    lib_lock();
    struct transport *t = find(handle);
    if (t && data && t->port == APP_PORT)
        app_receive(t, data, length);
    lib_wake();
    lib_unlock();
    return t && data ? APP_TRANSPORT_SUCCESS : APP_TRANSPORT_INVALID_ARGS;
}

/* Waits up to timeout_ms (not at all in non-blocking mode) for a frame; none is a length of 0,
 * not an error. */
API int32_t app_transport_receive(void *handle, uint8_t *buffer, uint32_t capacity, uint32_t *length,
                                  uint32_t timeout_ms)
{
    int32_t status = APP_TRANSPORT_INVALID_ARGS;
    long deadline = lib_now_ms() + (sdk_nonblocking ? 0 : timeout_ms);
    lib_lock();
    struct transport *t = find(handle);
    while (t && !t->head && lib_now_ms() < deadline) {
        lib_wait(deadline - lib_now_ms());
        t = find(handle);
    }
    if (t && buffer && length) {
        struct message *m = t->head;
        status = APP_TRANSPORT_SUCCESS;
        *length = 0;
        if (m) {
            t->head = m->next;
            if (!t->head)
                t->tail = NULL;
            if (m->length > capacity)
                status = APP_TRANSPORT_RECEIVE_FAILED;
            else {
                memcpy(buffer, m->bytes, m->length);
                *length = m->length;
            }
            free(m);
        }
    }
    lib_unlock();
    return status;
}

static void release(struct transport *t)
{
    for (struct transport **p = &transports; *p; p = &(*p)->next)
        if (*p == t) {
            *p = t->next;
            break;
        }
    while (t->head) {
        struct message *m = t->head;
        t->head = m->next;
        free(m);
    }
    free(t);
}

API int32_t app_transport_destroy(void *handle)
{
    lib_lock();
    struct transport *t = find(handle);
    if (t && --t->refs == 0)
        release(t);
    lib_wake();
    lib_unlock();
    return t ? APP_TRANSPORT_SUCCESS : APP_TRANSPORT_INVALID_ARGS;
}

void app_release_all(void)
{
    while (transports)
        release(transports);
    client_ready = 0;
    lib_wake();
}
