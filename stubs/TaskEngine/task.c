/*
 * Stand-in for Task.dll, the kiosk's native scanner, printer and imaging engine, which can't be
 * had here. It is built as libTask.so, which Mono finds for "Task.dll" beside the wrapper
 * assembly, and exports every entry point of TELSALIA.Logic.TaskWrapper.PInvoke.NativeMethods
 * with the same arguments. It keeps the engine's state in memory: the library open or closed,
 * the scanner open or closed, the document and page open and the page count, whether a page was
 * transferred into memory, the property values set (returned by the get calls), the printers
 * added and removed, the stitch wizard and the viewer chains. Every call returns 0 for success
 * or one of the codes below (error severity, module 1), and GetErrorText gives a text for each.
 * It does no imaging: no scanner, file, pixel or printer is touched, and the calls that would
 * read or make an image answer TASK_E_NOT_SUPPORTED.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint32_t CODE;

#define TASK_CODE(value) (0xC0000000u | (1u << 16) | (value))
#define TASK_E_NOT_OPEN TASK_CODE(1)
#define TASK_E_ALREADY_OPEN TASK_CODE(2)
#define TASK_E_SCANNER_NOT_OPEN TASK_CODE(3)
#define TASK_E_SCANNER_OPEN TASK_CODE(4)
#define TASK_E_NO_DOCUMENT TASK_CODE(5)
#define TASK_E_NO_PAGE TASK_CODE(6)
#define TASK_E_MEMORY_EMPTY TASK_CODE(7)
#define TASK_E_NO_VALUE TASK_CODE(8)
#define TASK_E_NO_PRINTER TASK_CODE(9)
#define TASK_E_PRINTER_EXISTS TASK_CODE(10)
#define TASK_E_NO_JOB TASK_CODE(11)
#define TASK_E_NO_CHAIN TASK_CODE(12)
#define TASK_E_NO_WIZARD TASK_CODE(13)
#define TASK_E_ARGUMENT TASK_CODE(14)
#define TASK_E_FULL TASK_CODE(15)
#define TASK_E_NOT_SUPPORTED TASK_CODE(16)

static const struct { CODE code; const char *text; } texts[] = {
    { 0, "OK." },
    { TASK_E_NOT_OPEN, "The engine library is not open." },
    { TASK_E_ALREADY_OPEN, "The engine library is already open." },
    { TASK_E_SCANNER_NOT_OPEN, "The scanner is not open." },
    { TASK_E_SCANNER_OPEN, "The scanner is already open." },
    { TASK_E_NO_DOCUMENT, "No document is open." },
    { TASK_E_NO_PAGE, "No page is open." },
    { TASK_E_MEMORY_EMPTY, "The memory holds no page." },
    { TASK_E_NO_VALUE, "The property has no value." },
    { TASK_E_NO_PRINTER, "No such printer." },
    { TASK_E_PRINTER_EXISTS, "The printer is already installed." },
    { TASK_E_NO_JOB, "No such print job." },
    { TASK_E_NO_CHAIN, "No such viewer chain." },
    { TASK_E_NO_WIZARD, "The stitch wizard is not open." },
    { TASK_E_ARGUMENT, "Invalid argument." },
    { TASK_E_FULL, "No room for another entry." },
    { TASK_E_NOT_SUPPORTED, "The stand-in engine does no imaging." },
};

/* The managed enums, by their values. */
enum { SCANNER_OPEN, SCANNER_CLOSE };
enum { TRANSFER_FILE, MULTI_TRANSFER_CONTINUE, MULTI_TRANSFER_COMPLETE };
enum { SOURCE_SCANNER, SOURCE_FILE, SOURCE_MEMORY };
enum { TARGET_NONE, TARGET_FILE, TARGET_MEMORY, TARGET_PRINTER };

/* A VARIANT as the marshaller passes it: the type, then the value. */
typedef struct {
    uint16_t vt, reserved1, reserved2, reserved3;
    union { int64_t llVal; double dblVal; void *ptr; struct { void *record, *info; } rec; } u;
} VARIANT;
enum { VT_EMPTY = 0, VT_I2 = 2, VT_I4 = 3, VT_R4 = 4, VT_R8 = 5, VT_BSTR = 8, VT_BOOL = 11,
       VT_I1 = 16, VT_UI1 = 17, VT_UI2 = 18, VT_UI4 = 19, VT_I8 = 20, VT_UI8 = 21 };

typedef struct { int contex, colortrac; } DRIVER_SETUP;

/* The head of TransferOptions, laid out as the managed struct up to targetOptions.target. */
typedef struct { float x, y, width, height; } RECTANGLEF;
typedef struct {
    int source, page;
    struct { int speed, dpi, xDpi, yDpi, width, length, xOffset, yOffset, colorDepth, originalPosition; } scannerOptions;
    struct { int cfc, maxLength; } superScannerOptions;
    struct { RECTANGLEF area; double rotateInDegrees; } memoryOptions;
    struct { int format; struct { const char *inputPath; } pathOptions; struct { int allowGhostScript; } ghostScriptOptions; } fileOptions;
} SOURCE_OPTIONS;
typedef struct { int transferType; SOURCE_OPTIONS sourceOptions; struct { int target; } targetOptions; } TRANSFER_OPTIONS;
typedef struct { uint32_t result; char errorText[1024]; } IMAGE_TRANSFER_RESULT;

typedef struct { char ipAddress[64]; char name[256]; } NETWORK_PRINTER_ITEM;
typedef struct { NETWORK_PRINTER_ITEM items[64]; int count; } NETWORK_PRINTER_LIST;
typedef struct { char name[256]; } PRINTER_QUEUE_ITEM;
typedef struct { PRINTER_QUEUE_ITEM items[64]; int count; } PRINTER_QUEUE_LIST;
typedef struct { char localizedName[256]; } PROPERTY_INFO;

typedef struct {
    void *handle;
    void (*callbackFilterOptionsChanged)(void);
    void (*functionGetDataSize)(void *handle, double rotation, double *width, double *length);
    CODE (*functionSendPage)(void *handle, void *pageOptions);
    CODE (*functionSetFilterOptions)(void *handle, void *filterOptions);
} VIEWER_CHAIN_FUNCTIONS;
typedef struct { void *callbackOpenPage, *callbackSubmitLine, *callbackClosePage, *callbackCancelPage; } VIEWER_CHAIN_CALLBACKS;
typedef struct { VIEWER_CHAIN_CALLBACKS callbackOptions; VIEWER_CHAIN_FUNCTIONS functions; } VIEWER_CHAIN_OPTIONS;

#define MAX_PROPERTIES 256
#define MAX_PRINTERS 64
#define MAX_CHAINS 8

static int library_open, scanner_open, document_open, page_open, page_count, memory_filled, wizard_open;
static struct { char name[128]; VARIANT value; } properties[MAX_PROPERTIES];
static int property_count;
static struct { char name[256]; int usb; } printers[MAX_PRINTERS];
static int printer_count;
static struct { int used; VIEWER_CHAIN_OPTIONS options; } chains[MAX_CHAINS];

static void copy_text(char *target, size_t size, const char *text)
{
    snprintf(target, size, "%s", text ? text : "");
}

/* A BSTR as Mono lays it out: the byte length, then the UTF-16 text and a terminating zero. */
static void *copy_bstr(const void *bstr)
{
    uint32_t bytes;
    char *copy;
    if (!bstr)
        return NULL;
    bytes = ((const uint32_t *)bstr)[-1];
    copy = malloc(4 + bytes + 2);
    memcpy(copy, (const char *)bstr - 4, 4 + bytes + 2);
    return copy + 4;
}

static void clear_variant(VARIANT *value)
{
    if (value->vt == VT_BSTR && value->u.ptr)
        free((char *)value->u.ptr - 4);
    memset(value, 0, sizeof *value);
}

static int find_property(const char *name)
{
    for (int i = 0; name && i < property_count; i++)
        if (strcmp(properties[i].name, name) == 0)
            return i;
    return -1;
}

static int find_printer(const char *name)
{
    for (int i = 0; name && i < printer_count; i++)
        if (strcmp(printers[i].name, name) == 0)
            return i;
    return -1;
}

static void remove_printer_at(int index)
{
    printers[index] = printers[--printer_count];
}

static int find_chain(void *handle)
{
    for (int i = 0; i < MAX_CHAINS; i++)
        if (chains[i].used && handle == &chains[i])
            return i;
    return -1;
}

CODE OpenLibrary(const char *logDirectory, DRIVER_SETUP driverSetup)
{
    if (library_open)
        return TASK_E_ALREADY_OPEN;
    library_open = 1;
    return 0;
}

/* Closing drops the engine's state; the printers stay installed. */
CODE CloseLibrary(void)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    for (int i = 0; i < property_count; i++)
        clear_variant(&properties[i].value);
    property_count = 0;
    memset(chains, 0, sizeof chains);
    library_open = scanner_open = document_open = page_open = page_count = memory_filled = wizard_open = 0;
    return 0;
}

CODE GetErrorText(CODE code, char *english, char *localized, int length)
{
    char text[128];
    snprintf(text, sizeof text, "Unknown result code 0x%08X.", code);
    for (size_t i = 0; i < sizeof texts / sizeof texts[0]; i++)
        if (texts[i].code == code)
            copy_text(text, sizeof text, texts[i].text);
    if (length <= 0)
        return TASK_E_ARGUMENT;
    copy_text(english, (size_t)length, text);
    copy_text(localized, (size_t)length, text);
    return 0;
}

CODE SendScannerCommand(int command)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    if (command == SCANNER_OPEN)
    {
        if (scanner_open)
            return TASK_E_SCANNER_OPEN;
        scanner_open = 1;
        return 0;
    }
    if (command == SCANNER_CLOSE)
    {
        if (!scanner_open)
            return TASK_E_SCANNER_NOT_OPEN;
        scanner_open = 0;
        return 0;
    }
    return TASK_E_ARGUMENT;
}

CODE SendPrinterCommand(int command)
{
    return library_open ? 0 : TASK_E_NOT_OPEN;
}

/* There is no network here: nothing is found. */
CODE DiscoverNetworkPrinters(NETWORK_PRINTER_LIST *list)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    list->count = 0;
    return 0;
}

/* A network printer is known once it was added by its address, under that address. */
CODE GetNetworkPrinterName(NETWORK_PRINTER_ITEM *printer)
{
    int index;
    if (!library_open)
        return TASK_E_NOT_OPEN;
    index = find_printer(printer->ipAddress);
    if (index < 0 || printers[index].usb)
        return TASK_E_NO_PRINTER;
    copy_text(printer->name, sizeof printer->name, printers[index].name);
    return 0;
}

CODE GetPrinterQueue(PRINTER_QUEUE_LIST *list)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    for (int i = 0; i < printer_count; i++)
        copy_text(list->items[i].name, sizeof list->items[i].name, printers[i].name);
    list->count = printer_count;
    return 0;
}

CODE RemovePrinter(const char *printer)
{
    int index;
    if (!library_open)
        return TASK_E_NOT_OPEN;
    index = find_printer(printer);
    if (index < 0)
        return TASK_E_NO_PRINTER;
    remove_printer_at(index);
    return 0;
}

/* Nothing is ever printed, so there is no job to cancel. */
CODE CancelPrintJob(const char *jobId)
{
    return library_open ? TASK_E_NO_JOB : TASK_E_NOT_OPEN;
}

/* A USB printer is installed as "USB Printer", a network printer under its address. */
CODE AddPrinter(int usb, const char *ipAddress)
{
    const char *name = usb ? "USB Printer" : ipAddress;
    if (!library_open)
        return TASK_E_NOT_OPEN;
    if (!name || !*name)
        return TASK_E_ARGUMENT;
    if (find_printer(name) >= 0)
        return TASK_E_PRINTER_EXISTS;
    if (printer_count == MAX_PRINTERS)
        return TASK_E_FULL;
    copy_text(printers[printer_count].name, sizeof printers[printer_count].name, name);
    printers[printer_count++].usb = usb;
    return 0;
}

/* No USB printer is attached here: the installed ones are removed and none is added. */
CODE CleanupUsbPrinters(int *added)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    for (int i = printer_count - 1; i >= 0; i--)
        if (printers[i].usb)
            remove_printer_at(i);
    *added = 0;
    return 0;
}

CODE Cancel(void)
{
    return library_open ? 0 : TASK_E_NOT_OPEN;
}

CODE LoadMemory(void *options)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE SaveMemory(void)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE ClearMemory(void)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    memory_filled = 0;
    return 0;
}

CODE GetFileDocumentInfoAllowGhostScript(int useGhostScript, void *info, const char *file)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE GetFileDocumentInfo(void *info, const char *file)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE GetIccDescription(char *info, int length, const char *file)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE DetectSize(void *result)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE PickBlackPoint(TRANSFER_OPTIONS *options, uint8_t *value)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE PickWhitePoint(TRANSFER_OPTIONS *options, uint8_t *value)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE PickGrayBalance(TRANSFER_OPTIONS *options, double *red, double *green, double *blue)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE DetectBWPoint(TRANSFER_OPTIONS *options, uint8_t *day, uint8_t *night)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE DetectBWLevel(TRANSFER_OPTIONS *options, uint8_t *day, uint8_t *night)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE DetectAlignment(TRANSFER_OPTIONS *options, double *precise)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE DetectPalette(TRANSFER_OPTIONS *options, void *palette, int *size)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE DetectHistogram(TRANSFER_OPTIONS *options, int *histogram)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

int IsDocumentOpen(void)
{
    return document_open;
}

int IsPageOpen(void)
{
    return page_open;
}

int PageCount(void)
{
    return page_count;
}

/* The memory holds no pixels. */
CODE GetMemoryDataSize(int *width, int *length)
{
    *width = 0;
    *length = 0;
    return library_open ? 0 : TASK_E_NOT_OPEN;
}

/* The checks a transfer makes before it runs: the library and its source. */
static CODE check_transfer(const TRANSFER_OPTIONS *options)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    if (options->sourceOptions.source == SOURCE_SCANNER && !scanner_open)
        return TASK_E_SCANNER_NOT_OPEN;
    if (options->sourceOptions.source == SOURCE_MEMORY && !memory_filled)
        return TASK_E_MEMORY_EMPTY;
    return 0;
}

static void set_result(IMAGE_TRANSFER_RESULT *result, CODE code)
{
    char localized[sizeof result->errorText];
    result->result = code;
    result->errorText[0] = 0;
    if (code)
        GetErrorText(code, result->errorText, localized, sizeof result->errorText);
}

/*
 * Each transfer adds a page to the open document, opening one if none is. The document stays
 * open for the next page until CloseDocument, or until a MULTI_TRANSFER_COMPLETE adds its last
 * page. A transfer into memory leaves a page there for the transfers that read memory.
 */
CODE Transfer(TRANSFER_OPTIONS *options, IMAGE_TRANSFER_RESULT *result)
{
    CODE code = check_transfer(options);
    if (code == 0)
    {
        if (options->targetOptions.target == TARGET_MEMORY)
            memory_filled = 1;
        if (!document_open)
            page_count = 0;
        document_open = 1;
        page_count++;
        if (options->transferType == MULTI_TRANSFER_COMPLETE)
            document_open = page_count = 0;
    }
    set_result(result, code);
    return code;
}

CODE ClosePage(int cancel)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    if (!page_open)
        return TASK_E_NO_PAGE;
    page_open = 0;
    return 0;
}

CODE CloseDocument(int cancel)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    if (!document_open)
        return TASK_E_NO_DOCUMENT;
    document_open = page_open = page_count = 0;
    return 0;
}

/* Each stitch transfer adds a part to the open wizard, opening it if it isn't. */
CODE StitchWizardTransfer(TRANSFER_OPTIONS *options, IMAGE_TRANSFER_RESULT *result)
{
    CODE code = check_transfer(options);
    if (code == 0)
        wizard_open = 1;
    set_result(result, code);
    return code;
}

CODE CloseStitchWizard(int cancel)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    if (!wizard_open)
        return TASK_E_NO_WIZARD;
    wizard_open = 0;
    return 0;
}

/* A property takes any scalar value; a text is kept as a copy. */
CODE SetPropertyValue(const char *name, VARIANT *value)
{
    int index;
    if (!library_open)
        return TASK_E_NOT_OPEN;
    if (!name || !*name || strlen(name) >= sizeof properties[0].name)
        return TASK_E_ARGUMENT;
    switch (value->vt)
    {
    case VT_I2: case VT_I4: case VT_R4: case VT_R8: case VT_BSTR: case VT_BOOL:
    case VT_I1: case VT_UI1: case VT_UI2: case VT_UI4: case VT_I8: case VT_UI8:
        break;
    default:
        return TASK_E_ARGUMENT;
    }
    index = find_property(name);
    if (index < 0)
    {
        if (property_count == MAX_PROPERTIES)
            return TASK_E_FULL;
        index = property_count++;
        copy_text(properties[index].name, sizeof properties[index].name, name);
    }
    clear_variant(&properties[index].value);
    properties[index].value = *value;
    if (value->vt == VT_BSTR)
        properties[index].value.u.ptr = copy_bstr(value->u.ptr);
    return 0;
}

CODE GetPropertyValue(const char *name, VARIANT *value)
{
    int index;
    if (!library_open)
        return TASK_E_NOT_OPEN;
    index = find_property(name);
    if (index < 0)
        return TASK_E_NO_VALUE;
    clear_variant(value);
    *value = properties[index].value;
    if (value->vt == VT_BSTR)
        value->u.ptr = copy_bstr(value->u.ptr);
    return 0;
}

/* A property is supported once it holds a value. */
int IsPropertySupported(const char *name)
{
    return library_open && find_property(name) >= 0;
}

/* There is no translation: a property's localized name is its name. */
CODE GetPropertyInfo(const char *name, PROPERTY_INFO *info)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    if (find_property(name) < 0)
        return TASK_E_NO_VALUE;
    copy_text(info->localizedName, sizeof info->localizedName, name);
    return 0;
}

/* The stand-in holds no property lists, defaults, ranges or enumerations. */
CODE GetPropertyNames(const char *module, VARIANT *names)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE GetPropertyDefault(const char *name, VARIANT *value)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE GetPropertyInterval(const char *name, VARIANT *minimum, VARIANT *maximum, VARIANT *increment)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

CODE GetPropertyEnumeration(const char *name, VARIANT *hardcoded, VARIANT *localized)
{
    return library_open ? TASK_E_NOT_SUPPORTED : TASK_E_NOT_OPEN;
}

/* A chain over an image of no pixels: its size is 0 x 0 and it has no page to send. */
static void chain_get_data_size(void *handle, double rotation, double *width, double *length)
{
    *width = 0;
    *length = 0;
}

static CODE chain_send_page(void *handle, void *pageOptions)
{
    return find_chain(handle) < 0 ? TASK_E_NO_CHAIN : TASK_E_MEMORY_EMPTY;
}

/* The filters apply to the chain's next pages, so the viewer is told to ask again. */
static CODE chain_set_filter_options(void *handle, void *filterOptions)
{
    int index = find_chain(handle);
    if (index < 0)
        return TASK_E_NO_CHAIN;
    if (chains[index].options.functions.callbackFilterOptionsChanged)
        chains[index].options.functions.callbackFilterOptionsChanged();
    return 0;
}

CODE CreateViewerChain(VIEWER_CHAIN_OPTIONS *options)
{
    if (!library_open)
        return TASK_E_NOT_OPEN;
    for (int i = 0; i < MAX_CHAINS; i++)
    {
        if (chains[i].used)
            continue;
        options->functions.handle = &chains[i];
        options->functions.functionGetDataSize = chain_get_data_size;
        options->functions.functionSendPage = chain_send_page;
        options->functions.functionSetFilterOptions = chain_set_filter_options;
        chains[i].used = 1;
        chains[i].options = *options;
        return 0;
    }
    return TASK_E_FULL;
}

CODE DestroyViewerChain(void *handle)
{
    int index = find_chain(handle);
    if (index < 0)
        return TASK_E_NO_CHAIN;
    chains[index].used = 0;
    return 0;
}
