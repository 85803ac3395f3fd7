/*
 * Stand-in for a vendor's ISO 22900-2 D-PDU API library: one MVCI protocol module (module type 1,
 * handle 1) on the simulated vehicle's ISO 15765 bus (vehicle.h). Its object ids are the ones its
 * module description file (stubs/native/dpdu/MDF.xml) lists. Logical links are created on a protocol
 * and bus type, connected, and run com primitives: a SendReceive sends its data to the engine ECU as a
 * physically addressed request and queues the ECU's answer as a result item (when it matches one of
 * the expected responses, or there are none) and then a "finished" status item on the link; the link's
 * registered callback is told from another thread, as a module's driver thread would. The structures
 * are laid out as 020's Iso22900 classes declare them.
 * Built as libdpdusim.so; the root description file that HKLM\SOFTWARE\D-PDU API "Root File" names
 * points at it.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include "vehicle.h"

#define PDU_STATUS_NOERROR 0x00
#define PDU_ERR_FCT_FAILED 0x01
#define PDU_ERR_PDUAPI_NOT_CONSTRUCTED 0x20
#define PDU_ERR_SHARING_VIOLATION 0x21
#define PDU_ERR_CLL_NOT_CONNECTED 0x40
#define PDU_ERR_INVALID_PARAMETERS 0x50
#define PDU_ERR_EVENT_QUEUE_EMPTY 0x71
#define PDU_ERR_CLL_CONNECTED 0x84
#define PDU_IT_RESULT 0x1300
#define PDU_IT_STATUS 0x1301
#define PDU_IT_MODULE_ID 0x1600
#define PDU_EVT_DATA_AVAILABLE 0x0801
#define PDU_COPT_SENDRECV 0x8004
#define PDU_COPST_FINISHED 0x8012
#define PDU_CLLST_OFFLINE 0x8050
#define PDU_CLLST_ONLINE 0x8051
#define PDU_MODST_READY 0x8060
#define PDU_MODST_AVAIL 0x8063
#define PDU_OBJT_PROTOCOL 0x8021
#define PDU_OBJT_BUSTYPE 0x8022
#define PDU_OBJT_COMPARAM 0x8024
#define ALL 0xFFFFFFFFu
#define MODULE 1u
#define LINKS 4
#define ITEMS 256

typedef void (*callback)(uint32_t eventType, uint32_t hMod, uint32_t hCll, void *cllTag, void *apiTag);
typedef struct { uint32_t itemType, count; void *entries; } ITEM_ARRAY;
typedef struct { uint32_t moduleTypeId, hMod; char *vendorModuleName, *vendorAdditionalInfo; uint32_t status; } MODULE_DATA;
typedef struct { uint32_t itemType, hCop; void *copTag; uint32_t timestamp; void *data; } EVENT_ITEM;
typedef struct { uint32_t size; uint8_t bytes[4]; } FLAGS;
typedef struct { FLAGS *rxFlag; uint32_t uniqueRespId, acceptanceId; FLAGS *timestampFlags; uint32_t txDoneTimestamp; void *extraInfo; uint32_t numDataBytes; uint8_t *dataBytes; } RESULT;
typedef struct { uint32_t responseType, acceptanceId, numMaskPatternBytes; uint8_t *mask, *pattern; uint32_t numUniqueRespIds; uint32_t *uniqueRespIds; } EXPECTED;
typedef struct { uint32_t time; int32_t numSendCycles, numReceiveCycles; uint32_t tempParamUpdate; void *txFlag; uint32_t numExpected; EXPECTED *expected; } COP_CTRL;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int constructed, module_connected, link_used[LINKS + 1], link_online[LINKS + 1];
static callback link_callback[LINKS + 1];
static EVENT_ITEM *queue[LINKS + 1][ITEMS];
static int queued[LINKS + 1];
static void *items[ITEMS];
static uint32_t next_cop = 1;

static uint32_t now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (uint32_t)(t.tv_sec * 1000 + t.tv_nsec / 1000000);
}

/* Every item handed to the application is one block, recorded so PDUDestroyItem can free it. */
static void *new_item(size_t size)
{
    void *item = calloc(1, size);
    for (int i = 0; i < ITEMS; i++)
        if (items[i] == NULL) {
            items[i] = item;
            return item;
        }
    free(item);
    return NULL;
}

static int valid_link(uint32_t hMod, uint32_t hCll)
{
    return constructed && hMod == MODULE && module_connected && hCll >= 1 && hCll <= LINKS && link_used[hCll];
}

uint32_t PDUConstruct(const char *option, void *apiTag)
{
    (void)option; (void)apiTag;
    if (constructed)
        return PDU_ERR_SHARING_VIOLATION;
    constructed = 1;
    return PDU_STATUS_NOERROR;
}

uint32_t PDUDestruct(void)
{
    if (!constructed)
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    constructed = module_connected = 0;
    memset(link_used, 0, sizeof link_used);
    return PDU_STATUS_NOERROR;
}

uint32_t PDURegisterEventCallback(uint32_t hMod, uint32_t hCll, callback function)
{
    if (!constructed)
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    if (hCll == ALL)   /* the system and the module raise no events of their own here */
        return hMod == ALL || hMod == MODULE ? PDU_STATUS_NOERROR : PDU_ERR_INVALID_PARAMETERS;
    if (!valid_link(hMod, hCll))
        return PDU_ERR_INVALID_PARAMETERS;
    link_callback[hCll] = function;
    return PDU_STATUS_NOERROR;
}

uint32_t PDUGetModuleIds(ITEM_ARRAY **moduleIds)
{
    if (!constructed)
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    pthread_mutex_lock(&lock);
    ITEM_ARRAY *list = new_item(sizeof(ITEM_ARRAY) + sizeof(MODULE_DATA));
    pthread_mutex_unlock(&lock);
    MODULE_DATA *module = (MODULE_DATA *)(list + 1);
    list->itemType = PDU_IT_MODULE_ID;
    list->count = 1;
    list->entries = module;
    module->moduleTypeId = 1;
    module->hMod = MODULE;
    module->vendorModuleName = "Velbebex simulated MVCI module";
    module->vendorAdditionalInfo = "ISO 15765 engine ECU from VELBEBEX_VEHICLE_INPUT";
    module->status = module_connected ? PDU_MODST_READY : PDU_MODST_AVAIL;
    *moduleIds = list;
    return PDU_STATUS_NOERROR;
}

/* The ids of the module description file (stubs/native/dpdu/MDF.xml). */
uint32_t PDUGetObjectId(uint32_t objectType, const char *shortName, uint32_t *objectId)
{
    static const struct { uint32_t type; const char *name; uint32_t id; } objects[] = {
        { PDU_OBJT_PROTOCOL, "ISO_15765_3_on_ISO_15765_2", 1 },
        { PDU_OBJT_BUSTYPE, "ISO_11898_2_DWCAN", 1 },
        { PDU_OBJT_COMPARAM, "CP_Baudrate", 1 },
        { PDU_OBJT_COMPARAM, "CP_CanPhysReqId", 2 },
        { PDU_OBJT_COMPARAM, "CP_CanRespUSDTId", 3 },
    };
    if (!constructed)
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    for (size_t i = 0; i < sizeof objects / sizeof objects[0]; i++)
        if (objects[i].type == (objectType & 0xFFFF) && shortName != NULL && strcmp(objects[i].name, shortName) == 0) {
            *objectId = objects[i].id;
            return PDU_STATUS_NOERROR;
        }
    *objectId = ALL;
    return PDU_ERR_INVALID_PARAMETERS;
}

uint32_t PDUModuleConnect(uint32_t hMod)
{
    if (!constructed)
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    if (hMod != MODULE)
        return PDU_ERR_INVALID_PARAMETERS;
    module_connected = 1;
    return PDU_STATUS_NOERROR;
}

uint32_t PDUModuleDisconnect(uint32_t hMod)
{
    if (!constructed)
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    if (hMod != MODULE)
        return PDU_ERR_INVALID_PARAMETERS;
    module_connected = 0;
    memset(link_used, 0, sizeof link_used);
    return PDU_STATUS_NOERROR;
}

/* pResourceData: bus type, protocol, pin count and pins; only ISO 15765 on the CAN bus (ids 1, 1) exists. */
static uint32_t create_link(uint32_t hMod, const uint32_t *resourceData, uint32_t resourceId, uint32_t *hCll)
{
    if (!constructed)
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    if (hMod != MODULE || !module_connected)
        return PDU_ERR_INVALID_PARAMETERS;
    if (resourceData != NULL ? resourceData[0] != 1 || resourceData[1] != 1 : resourceId != 1)
        return PDU_ERR_INVALID_PARAMETERS;
    for (uint32_t i = 1; i <= LINKS; i++)
        if (!link_used[i]) {
            link_used[i] = 1;
            link_online[i] = 0;
            link_callback[i] = NULL;
            queued[i] = 0;
            *hCll = i;
            return PDU_STATUS_NOERROR;
        }
    return PDU_ERR_FCT_FAILED;
}

#if defined(__x86_64__)
/* 020 passes the resource data (flags, length, count, pointer: 24 bytes) by value, which Windows x64 and
 * AArch64 pass as a pointer to a copy, but System V x86-64 passes on the stack, after the other arguments
 * have taken the registers. So there the call that names no resource (id 0xFFFFFFFE) comes as (hMod,
 * resourceId, cllTag, hCll, flags) with the data on the stack; the one that names a resource passes a
 * null pointer in the data's place, as declared below for the other machines. */
typedef struct { uint32_t flags, length, count; void *pins; } RESOURCE_DATA;

uint32_t PDUCreateComLogicalLink(uint32_t hMod, uintptr_t a2, uintptr_t a3, uintptr_t a4, uintptr_t a5, uintptr_t a6, RESOURCE_DATA data)
{
    (void)a6;
    if ((uint32_t)a2 == 0xFFFFFFFEu)
        return create_link(hMod, &data.flags, (uint32_t)a2, (uint32_t *)a4);
    return create_link(hMod, (const uint32_t *)a2, (uint32_t)a3, (uint32_t *)a5);
}
#else
uint32_t PDUCreateComLogicalLink(uint32_t hMod, const uint32_t *resourceData, uint32_t resourceId, void *cllTag, uint32_t *hCll, void *flags)
{
    (void)cllTag; (void)flags;
    return create_link(hMod, resourceData, resourceId, hCll);
}
#endif

uint32_t PDUDestroyComLogicalLink(uint32_t hMod, uint32_t hCll)
{
    if (!valid_link(hMod, hCll))
        return PDU_ERR_INVALID_PARAMETERS;
    link_used[hCll] = 0;
    return PDU_STATUS_NOERROR;
}

uint32_t PDUConnect(uint32_t hMod, uint32_t hCll)
{
    if (!valid_link(hMod, hCll))
        return PDU_ERR_INVALID_PARAMETERS;
    if (link_online[hCll])
        return PDU_ERR_CLL_CONNECTED;
    link_online[hCll] = 1;
    return PDU_STATUS_NOERROR;
}

uint32_t PDUDisconnect(uint32_t hMod, uint32_t hCll)
{
    if (!valid_link(hMod, hCll))
        return PDU_ERR_INVALID_PARAMETERS;
    link_online[hCll] = 0;
    return PDU_STATUS_NOERROR;
}

static void enqueue(uint32_t hCll, uint32_t type, uint32_t hCop, void *data)
{
    EVENT_ITEM *item = new_item(sizeof(EVENT_ITEM));
    item->itemType = type;
    item->hCop = hCop;
    item->timestamp = now_ms();
    item->data = data;
    if (queued[hCll] < ITEMS)
        queue[hCll][queued[hCll]++] = item;
}

static void *notify(void *argument)
{
    uint32_t hCll = (uint32_t)(uintptr_t)argument;
    usleep(5000);
    callback function = link_callback[hCll];
    if (function != NULL)
        function(PDU_EVT_DATA_AVAILABLE, MODULE, hCll, NULL, NULL);
    return NULL;
}

static int matches(const COP_CTRL *control, const uint8_t *answer, int length, uint32_t *acceptanceId)
{
    if (control == NULL || control->numExpected == 0)
        return 1;
    for (uint32_t i = 0; i < control->numExpected; i++) {
        const EXPECTED *e = &control->expected[i];
        int ok = (int)e->numMaskPatternBytes <= length;
        for (uint32_t k = 0; ok && k < e->numMaskPatternBytes; k++)
            ok = (answer[k] & e->mask[k]) == (e->pattern[k] & e->mask[k]);
        if (ok) {
            *acceptanceId = e->acceptanceId;
            return 1;
        }
    }
    return 0;
}

uint32_t PDUStartComPrimitive(uint32_t hMod, uint32_t hCll, uint32_t copType, uint32_t copDataSize, const uint8_t *copData, const COP_CTRL *control, void *copTag, uint32_t *hCop)
{
    (void)copTag;
    if (!valid_link(hMod, hCll))
        return PDU_ERR_INVALID_PARAMETERS;
    if (!link_online[hCll])
        return PDU_ERR_CLL_NOT_CONNECTED;
    pthread_mutex_lock(&lock);
    *hCop = next_cop++;
    if ((copType & 0xFFFF) == PDU_COPT_SENDRECV && copDataSize > 0) {
        struct vehicle v;
        uint8_t answer[64];
        uint32_t acceptanceId = 0;
        vehicle_read(&v);
        int n = vehicle_answer(&v, copData, (int)copDataSize, answer);
        if (n > 0 && matches(control, answer, n, &acceptanceId)) {
            RESULT *result = new_item(sizeof(RESULT) + 2 * sizeof(FLAGS) + (size_t)n);
            result->rxFlag = (FLAGS *)(result + 1);
            result->timestampFlags = result->rxFlag + 1;
            result->rxFlag->size = result->timestampFlags->size = 4;
            result->uniqueRespId = 1;
            result->acceptanceId = acceptanceId;
            result->txDoneTimestamp = now_ms();
            result->numDataBytes = (uint32_t)n;
            result->dataBytes = (uint8_t *)(result->timestampFlags + 1);
            memcpy(result->dataBytes, answer, (size_t)n);
            enqueue(hCll, PDU_IT_RESULT, *hCop, result);
        }
    }
    uint32_t *status = new_item(sizeof(uint32_t));
    *status = PDU_COPST_FINISHED;
    enqueue(hCll, PDU_IT_STATUS, *hCop, status);
    pthread_mutex_unlock(&lock);
    pthread_t thread;
    if (pthread_create(&thread, NULL, notify, (void *)(uintptr_t)hCll) == 0)
        pthread_detach(thread);
    return PDU_STATUS_NOERROR;
}

uint32_t PDUCancelComPrimitive(uint32_t hMod, uint32_t hCll, uint32_t hCop)
{
    (void)hCop; /* every com primitive finishes as it starts */
    return valid_link(hMod, hCll) ? PDU_STATUS_NOERROR : PDU_ERR_INVALID_PARAMETERS;
}

uint32_t PDUGetEventItem(uint32_t hMod, uint32_t hCll, EVENT_ITEM **item)
{
    *item = NULL;
    if (!constructed)
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    if (hCll == ALL)
        return PDU_ERR_EVENT_QUEUE_EMPTY;
    if (!valid_link(hMod, hCll))
        return PDU_ERR_INVALID_PARAMETERS;
    pthread_mutex_lock(&lock);
    uint32_t result = PDU_ERR_EVENT_QUEUE_EMPTY;
    if (queued[hCll] > 0) {
        *item = queue[hCll][0];
        memmove(queue[hCll], queue[hCll] + 1, sizeof queue[hCll][0] * (size_t)--queued[hCll]);
        result = PDU_STATUS_NOERROR;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* Frees an item this library handed out (with what it points to); other memory stays with its owner. */
uint32_t PDUDestroyItem(void *item)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < ITEMS; i++)
        if (item != NULL && items[i] == item) {
            items[i] = NULL;
            EVENT_ITEM *event = item;
            if (event->itemType == PDU_IT_RESULT || event->itemType == PDU_IT_STATUS)
                for (int k = 0; k < ITEMS; k++)
                    if (items[k] != NULL && items[k] == event->data) {
                        free(items[k]);
                        items[k] = NULL;
                    }
            free(item);
            break;
        }
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

uint32_t PDUGetStatus(uint32_t hMod, uint32_t hCll, uint32_t hCop, uint32_t *status, uint32_t *timestamp, uint32_t *extraInfo)
{
    if (!constructed)
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    *timestamp = now_ms();
    *extraInfo = 0;
    if (hCll == ALL && hMod == MODULE)
        *status = module_connected ? PDU_MODST_READY : PDU_MODST_AVAIL;
    else if (hCop == ALL && valid_link(hMod, hCll))
        *status = link_online[hCll] ? PDU_CLLST_ONLINE : PDU_CLLST_OFFLINE;
    else if (valid_link(hMod, hCll) && hCop < next_cop)
        *status = PDU_COPST_FINISHED;
    else
        return PDU_ERR_INVALID_PARAMETERS;
    return PDU_STATUS_NOERROR;
}

uint32_t PDUGetTimestamp(uint32_t hMod, uint32_t *timestamp)
{
    if (hMod != MODULE)
        return PDU_ERR_INVALID_PARAMETERS;
    *timestamp = now_ms();
    return PDU_STATUS_NOERROR;
}

uint32_t PDUGetLastError(uint32_t hMod, uint32_t hCll, uint32_t *errorCode, uint32_t *hCop, uint32_t *timestamp, uint32_t *extraInfo)
{
    (void)hMod; (void)hCll;
    *errorCode = 0; /* no error has occurred */
    *hCop = ALL;
    *timestamp = now_ms();
    *extraInfo = 0;
    return PDU_STATUS_NOERROR;
}

uint32_t PDULockResource(uint32_t hMod, uint32_t hCll, uint32_t mask)
{
    (void)mask;
    return valid_link(hMod, hCll) ? PDU_STATUS_NOERROR : PDU_ERR_INVALID_PARAMETERS;
}

uint32_t PDUUnlockResource(uint32_t hMod, uint32_t hCll, uint32_t mask)
{
    return PDULockResource(hMod, hCll, mask);
}

/* Functions this module does not offer (version data, resource tables, com parameters). */
#define NOT_OFFERED(name) uint32_t name(void) { return PDU_ERR_FCT_FAILED; }
NOT_OFFERED(PDUGetVersion)
NOT_OFFERED(PDUGetConflictingResources)
NOT_OFFERED(PDUGetResourceIds)
NOT_OFFERED(PDUGetResourceStatus)
NOT_OFFERED(PDUGetComParam)
NOT_OFFERED(PDUSetComParam)
NOT_OFFERED(PDUGetUniqueRespIdTable)
NOT_OFFERED(PDUSetUniqueRespIdTable)
