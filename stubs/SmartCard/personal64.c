/*
 * Stand-in for the PKCS#11 library of Nexus Personal with a signature card in a PIN-pad reader.
 *
 * One slot with a token present, holding one X.509 certificate and its RSA private key, read from
 * card/cert.der and card/key.pem beside the module's folder (<PersonalInstall>/bin64/../card).
 * Login as user without a PIN stands for the entry at the reader's PIN pad and is accepted; while
 * the file card/wrong-pin-once exists, the next login removes it and fails with
 * CKR_PIN_INCORRECT; while card/tamper-once exists, the next signature removes it and comes out with one
 * bit flipped, as a damaged card would give. Signing does CKM_SHA256_RSA_PKCS_PSS with OpenSSL; its
 * parameters (SHA-256, MGF1-SHA-256, salt 32) are required, as on a real card. Only the calls the
 * client makes are implemented; all others answer CKR_FUNCTION_NOT_SUPPORTED. Types follow PKCS#11
 * v2.20 on 64-bit Unix (CK_ULONG = unsigned long).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <openssl/evp.h>
#include <openssl/pem.h>
#include <openssl/rsa.h>
#include <openssl/x509.h>

typedef unsigned long CK_ULONG, CK_RV, CK_SLOT_ID, CK_SESSION_HANDLE, CK_OBJECT_HANDLE, CK_FLAGS,
    CK_ATTRIBUTE_TYPE, CK_MECHANISM_TYPE, CK_USER_TYPE;
typedef unsigned char CK_BYTE, CK_BBOOL, CK_UTF8CHAR;
typedef struct { CK_BYTE major, minor; } CK_VERSION;
typedef struct { CK_VERSION cryptokiVersion; CK_UTF8CHAR manufacturerID[32]; CK_FLAGS flags;
                 CK_UTF8CHAR libraryDescription[32]; CK_VERSION libraryVersion; } CK_INFO;
typedef struct { CK_UTF8CHAR slotDescription[64]; CK_UTF8CHAR manufacturerID[32]; CK_FLAGS flags;
                 CK_VERSION hardwareVersion, firmwareVersion; } CK_SLOT_INFO;
typedef struct { CK_UTF8CHAR label[32], manufacturerID[32], model[16]; CK_BYTE serialNumber[16];
                 CK_FLAGS flags; CK_ULONG ulMaxSessionCount, ulSessionCount, ulMaxRwSessionCount,
                 ulRwSessionCount, ulMaxPinLen, ulMinPinLen, ulTotalPublicMemory, ulFreePublicMemory,
                 ulTotalPrivateMemory, ulFreePrivateMemory; CK_VERSION hardwareVersion, firmwareVersion;
                 CK_BYTE utcTime[16]; } CK_TOKEN_INFO;
typedef struct { CK_SLOT_ID slotID; CK_ULONG state; CK_FLAGS flags; CK_ULONG ulDeviceError; } CK_SESSION_INFO;
typedef struct { CK_ATTRIBUTE_TYPE type; void *pValue; CK_ULONG ulValueLen; } CK_ATTRIBUTE;
typedef struct { CK_MECHANISM_TYPE mechanism; void *pParameter; CK_ULONG ulParameterLen; } CK_MECHANISM;
typedef struct { CK_MECHANISM_TYPE hashAlg; CK_ULONG mgf; CK_ULONG sLen; } CK_RSA_PKCS_PSS_PARAMS;

#define CKR_OK 0x0UL
#define CKR_HOST_MEMORY 0x2UL
#define CKR_GENERAL_ERROR 0x5UL
#define CKR_FUNCTION_FAILED 0x6UL
#define CKR_ARGUMENTS_BAD 0x7UL
#define CKR_ATTRIBUTE_TYPE_INVALID 0x12UL
#define CKR_FUNCTION_NOT_SUPPORTED 0x54UL
#define CKR_KEY_HANDLE_INVALID 0x60UL
#define CKR_MECHANISM_INVALID 0x70UL
#define CKR_MECHANISM_PARAM_INVALID 0x71UL
#define CKR_OBJECT_HANDLE_INVALID 0x82UL
#define CKR_OPERATION_NOT_INITIALIZED 0x91UL
#define CKR_PIN_INCORRECT 0xA0UL
#define CKR_SESSION_HANDLE_INVALID 0xB3UL
#define CKR_SLOT_ID_INVALID 0x3UL
#define CKR_USER_NOT_LOGGED_IN 0x101UL
#define CKR_BUFFER_TOO_SMALL 0x150UL
#define CKR_CRYPTOKI_NOT_INITIALIZED 0x190UL
#define CKR_CRYPTOKI_ALREADY_INITIALIZED 0x191UL

#define CKA_CLASS 0x0UL
#define CKA_TOKEN 0x1UL
#define CKA_PRIVATE 0x2UL
#define CKA_LABEL 0x3UL
#define CKA_VALUE 0x11UL
#define CKA_CERTIFICATE_TYPE 0x80UL
#define CKA_SERIAL_NUMBER 0x82UL
#define CKA_KEY_TYPE 0x100UL
#define CKA_ID 0x102UL
#define CKA_SIGN 0x108UL
#define CKO_CERTIFICATE 1UL
#define CKO_PRIVATE_KEY 3UL
#define CKC_X_509 0UL
#define CKK_RSA 0UL
#define CKM_SHA256 0x250UL
#define CKG_MGF1_SHA256 0x2UL
#define CKM_SHA256_RSA_PKCS_PSS 0x43UL
#define CKF_TOKEN_PRESENT 0x1UL
#define CKF_HW_SLOT 0x4UL
#define CKF_LOGIN_REQUIRED 0x4UL
#define CKF_USER_PIN_INITIALIZED 0x8UL
#define CKF_PROTECTED_AUTHENTICATION_PATH 0x100UL
#define CKF_TOKEN_INITIALIZED 0x400UL
#define CKF_SERIAL_SESSION 0x4UL
#define CKU_USER 1UL
#define CK_UNAVAILABLE ((CK_ULONG)-1)

#define SLOT_ID 1UL
#define CERT_HANDLE 1UL
#define KEY_HANDLE 2UL
#define MAX_SESSIONS 16

static int initialized;
static char card_dir[PATH_MAX];
static unsigned char *cert_der;
static long cert_len;
static unsigned char *serial_der;
static int serial_len;
static EVP_PKEY *key;
static int logged_in;
static struct { int open; CK_OBJECT_HANDLE found[2]; int found_count, found_pos; int sign_ready; } sessions[MAX_SESSIONS + 1];

static void pad(CK_UTF8CHAR *dst, const char *src, size_t len)
{
    memset(dst, ' ', len);
    memcpy(dst, src, strlen(src) < len ? strlen(src) : len);
}

static int load_card(void)
{
    char path[PATH_MAX + 32];
    snprintf(path, sizeof path, "%s/cert.der", card_dir);
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    fseek(f, 0, SEEK_END);
    cert_len = ftell(f);
    rewind(f);
    cert_der = malloc(cert_len);
    if (fread(cert_der, 1, cert_len, f) != (size_t)cert_len) { fclose(f); return 0; }
    fclose(f);
    const unsigned char *p = cert_der;
    X509 *x = d2i_X509(NULL, &p, cert_len);
    if (!x) return 0;
    serial_der = NULL;
    serial_len = i2d_ASN1_INTEGER(X509_get_serialNumber(x), &serial_der);
    X509_free(x);
    snprintf(path, sizeof path, "%s/key.pem", card_dir);
    f = fopen(path, "r");
    if (!f) return 0;
    key = PEM_read_PrivateKey(f, NULL, NULL, NULL);
    fclose(f);
    return key != NULL && serial_len > 0;
}

static CK_RV C_Initialize(void *args)
{
    (void)args;
    if (initialized) return CKR_CRYPTOKI_ALREADY_INITIALIZED;
    Dl_info info;
    char module[PATH_MAX];
    if (!dladdr((void *)C_Initialize, &info) || !realpath(info.dli_fname, module)) return CKR_GENERAL_ERROR;
    snprintf(card_dir, sizeof card_dir, "%s/../card", dirname(module));
    if (!load_card()) return CKR_GENERAL_ERROR;
    memset(sessions, 0, sizeof sessions);
    logged_in = 0;
    initialized = 1;
    return CKR_OK;
}

static CK_RV C_Finalize(void *reserved)
{
    (void)reserved;
    if (!initialized) return CKR_CRYPTOKI_NOT_INITIALIZED;
    EVP_PKEY_free(key);
    free(cert_der);
    OPENSSL_free(serial_der);
    key = NULL; cert_der = NULL; serial_der = NULL;
    initialized = 0;
    return CKR_OK;
}

static CK_RV C_GetInfo(CK_INFO *info)
{
    if (!initialized) return CKR_CRYPTOKI_NOT_INITIALIZED;
    memset(info, 0, sizeof *info);
    info->cryptokiVersion.major = 2; info->cryptokiVersion.minor = 20;
    pad(info->manufacturerID, "Nexus Personal (Stand-in)", 32);
    pad(info->libraryDescription, "personal64 stand-in", 32);
    info->libraryVersion.major = 5; info->libraryVersion.minor = 1;
    return CKR_OK;
}

static CK_RV C_GetSlotList(CK_BBOOL tokenPresent, CK_SLOT_ID *list, CK_ULONG *count)
{
    (void)tokenPresent;
    if (!initialized) return CKR_CRYPTOKI_NOT_INITIALIZED;
    if (!count) return CKR_ARGUMENTS_BAD;
    if (list) {
        if (*count < 1) { *count = 1; return CKR_BUFFER_TOO_SMALL; }
        list[0] = SLOT_ID;
    }
    *count = 1;
    return CKR_OK;
}

static CK_RV C_GetSlotInfo(CK_SLOT_ID slot, CK_SLOT_INFO *info)
{
    if (!initialized) return CKR_CRYPTOKI_NOT_INITIALIZED;
    if (slot != SLOT_ID) return CKR_SLOT_ID_INVALID;
    memset(info, 0, sizeof *info);
    pad(info->slotDescription, "PIN-Pad-Kartenleser (Stand-in)", 64);
    pad(info->manufacturerID, "Stand-in", 32);
    info->flags = CKF_TOKEN_PRESENT | CKF_HW_SLOT;
    return CKR_OK;
}

static CK_RV C_GetTokenInfo(CK_SLOT_ID slot, CK_TOKEN_INFO *info)
{
    if (!initialized) return CKR_CRYPTOKI_NOT_INITIALIZED;
    if (slot != SLOT_ID) return CKR_SLOT_ID_INVALID;
    memset(info, 0, sizeof *info);
    pad(info->label, "Signaturkarte (Stand-in)", 32);
    pad(info->manufacturerID, "Stand-in", 32);
    pad(info->model, "QES-Karte", 16);
    pad((CK_UTF8CHAR *)info->serialNumber, "0001", 16);
    info->flags = CKF_LOGIN_REQUIRED | CKF_USER_PIN_INITIALIZED | CKF_PROTECTED_AUTHENTICATION_PATH | CKF_TOKEN_INITIALIZED;
    info->ulMaxSessionCount = MAX_SESSIONS;
    info->ulMaxRwSessionCount = 0;
    info->ulMaxPinLen = 8; info->ulMinPinLen = 6;
    info->ulTotalPublicMemory = info->ulFreePublicMemory = CK_UNAVAILABLE;
    info->ulTotalPrivateMemory = info->ulFreePrivateMemory = CK_UNAVAILABLE;
    return CKR_OK;
}

static int valid_session(CK_SESSION_HANDLE s)
{
    return initialized && s >= 1 && s <= MAX_SESSIONS && sessions[s].open;
}

static CK_RV C_OpenSession(CK_SLOT_ID slot, CK_FLAGS flags, void *app, void *notify, CK_SESSION_HANDLE *session)
{
    (void)flags; (void)app; (void)notify;
    if (!initialized) return CKR_CRYPTOKI_NOT_INITIALIZED;
    if (slot != SLOT_ID) return CKR_SLOT_ID_INVALID;
    for (CK_SESSION_HANDLE s = 1; s <= MAX_SESSIONS; s++) {
        if (!sessions[s].open) {
            memset(&sessions[s], 0, sizeof sessions[s]);
            sessions[s].open = 1;
            *session = s;
            return CKR_OK;
        }
    }
    return CKR_HOST_MEMORY;
}

static CK_RV C_CloseSession(CK_SESSION_HANDLE s)
{
    if (!valid_session(s)) return CKR_SESSION_HANDLE_INVALID;
    sessions[s].open = 0;
    return CKR_OK;
}

static CK_RV C_GetSessionInfo(CK_SESSION_HANDLE s, CK_SESSION_INFO *info)
{
    if (!valid_session(s)) return CKR_SESSION_HANDLE_INVALID;
    memset(info, 0, sizeof *info);
    info->slotID = SLOT_ID;
    info->state = logged_in ? 1 /* CKS_RO_USER_FUNCTIONS */ : 0;
    info->flags = CKF_SERIAL_SESSION;
    return CKR_OK;
}

static CK_RV C_Login(CK_SESSION_HANDLE s, CK_USER_TYPE user, CK_UTF8CHAR *pin, CK_ULONG pinLen)
{
    if (!valid_session(s)) return CKR_SESSION_HANDLE_INVALID;
    if (user != CKU_USER || pin != NULL || pinLen != 0) return CKR_ARGUMENTS_BAD;
    sleep(2); /* the time the user takes at the PIN pad */
    char flag[PATH_MAX + 32];
    snprintf(flag, sizeof flag, "%s/wrong-pin-once", card_dir);
    if (unlink(flag) == 0) return CKR_PIN_INCORRECT;
    logged_in = 1;
    return CKR_OK;
}

static CK_RV C_Logout(CK_SESSION_HANDLE s)
{
    if (!valid_session(s)) return CKR_SESSION_HANDLE_INVALID;
    if (!logged_in) return CKR_USER_NOT_LOGGED_IN;
    logged_in = 0;
    return CKR_OK;
}

/* Writes one attribute value; returns 0 if the type is not part of the object. */
static int attribute(CK_OBJECT_HANDLE object, CK_ATTRIBUTE *a, CK_RV *rv)
{
    CK_ULONG ul;
    CK_BBOOL yes = 1;
    const void *value = NULL;
    CK_ULONG len = sizeof(CK_ULONG);
    switch (a->type) {
    case CKA_CLASS: ul = object == CERT_HANDLE ? CKO_CERTIFICATE : CKO_PRIVATE_KEY; value = &ul; break;
    case CKA_TOKEN: value = &yes; len = 1; break;
    case CKA_PRIVATE: ul = object == KEY_HANDLE; value = &ul; len = 1; break;
    case CKA_ID: value = "\x01"; len = 1; break;
    case CKA_CERTIFICATE_TYPE: if (object != CERT_HANDLE) return 0; ul = CKC_X_509; value = &ul; break;
    case CKA_VALUE: if (object != CERT_HANDLE) return 0; value = cert_der; len = cert_len; break;
    case CKA_SERIAL_NUMBER: if (object != CERT_HANDLE) return 0; value = serial_der; len = serial_len; break;
    case CKA_KEY_TYPE: if (object != KEY_HANDLE) return 0; ul = CKK_RSA; value = &ul; break;
    case CKA_SIGN: if (object != KEY_HANDLE) return 0; value = &yes; len = 1; break;
    default: return 0;
    }
    if (a->pValue == NULL) {
        a->ulValueLen = len;
    } else if (a->ulValueLen < len) {
        a->ulValueLen = CK_UNAVAILABLE;
        *rv = CKR_BUFFER_TOO_SMALL;
    } else {
        memcpy(a->pValue, value, len);
        a->ulValueLen = len;
    }
    return 1;
}

static int visible(CK_OBJECT_HANDLE object)
{
    return object == CERT_HANDLE || (object == KEY_HANDLE && logged_in);
}

static CK_RV C_GetAttributeValue(CK_SESSION_HANDLE s, CK_OBJECT_HANDLE object, CK_ATTRIBUTE *template, CK_ULONG count)
{
    if (!valid_session(s)) return CKR_SESSION_HANDLE_INVALID;
    if (!visible(object)) return CKR_OBJECT_HANDLE_INVALID;
    CK_RV rv = CKR_OK;
    for (CK_ULONG i = 0; i < count; i++) {
        if (!attribute(object, &template[i], &rv)) {
            template[i].ulValueLen = CK_UNAVAILABLE;
            rv = CKR_ATTRIBUTE_TYPE_INVALID;
        }
    }
    return rv;
}

static int matches(CK_OBJECT_HANDLE object, CK_ATTRIBUTE *template, CK_ULONG count)
{
    unsigned char buffer[4096];
    for (CK_ULONG i = 0; i < count; i++) {
        CK_ATTRIBUTE a = { template[i].type, buffer, sizeof buffer };
        CK_RV rv = CKR_OK;
        if (!attribute(object, &a, &rv) || rv != CKR_OK || a.ulValueLen != template[i].ulValueLen
            || memcmp(buffer, template[i].pValue, a.ulValueLen) != 0)
            return 0;
    }
    return 1;
}

static CK_RV C_FindObjectsInit(CK_SESSION_HANDLE s, CK_ATTRIBUTE *template, CK_ULONG count)
{
    if (!valid_session(s)) return CKR_SESSION_HANDLE_INVALID;
    sessions[s].found_count = sessions[s].found_pos = 0;
    for (CK_OBJECT_HANDLE o = CERT_HANDLE; o <= KEY_HANDLE; o++)
        if (visible(o) && matches(o, template, count))
            sessions[s].found[sessions[s].found_count++] = o;
    return CKR_OK;
}

static CK_RV C_FindObjects(CK_SESSION_HANDLE s, CK_OBJECT_HANDLE *objects, CK_ULONG max, CK_ULONG *count)
{
    if (!valid_session(s)) return CKR_SESSION_HANDLE_INVALID;
    *count = 0;
    while (*count < max && sessions[s].found_pos < sessions[s].found_count)
        objects[(*count)++] = sessions[s].found[sessions[s].found_pos++];
    return CKR_OK;
}

static CK_RV C_FindObjectsFinal(CK_SESSION_HANDLE s)
{
    if (!valid_session(s)) return CKR_SESSION_HANDLE_INVALID;
    sessions[s].found_count = sessions[s].found_pos = 0;
    return CKR_OK;
}

static CK_RV C_SignInit(CK_SESSION_HANDLE s, CK_MECHANISM *mechanism, CK_OBJECT_HANDLE object)
{
    if (!valid_session(s)) return CKR_SESSION_HANDLE_INVALID;
    if (!logged_in) return CKR_USER_NOT_LOGGED_IN;
    if (object != KEY_HANDLE) return CKR_KEY_HANDLE_INVALID;
    if (mechanism->mechanism != CKM_SHA256_RSA_PKCS_PSS) return CKR_MECHANISM_INVALID;
    CK_RSA_PKCS_PSS_PARAMS *p = mechanism->pParameter;
    if (p == NULL || mechanism->ulParameterLen != sizeof *p || p->hashAlg != CKM_SHA256 || p->mgf != CKG_MGF1_SHA256 || p->sLen != 32)
        return CKR_MECHANISM_PARAM_INVALID;
    sessions[s].sign_ready = 1;
    return CKR_OK;
}

static CK_RV C_Sign(CK_SESSION_HANDLE s, CK_BYTE *data, CK_ULONG len, CK_BYTE *signature, CK_ULONG *signatureLen)
{
    if (!valid_session(s)) return CKR_SESSION_HANDLE_INVALID;
    if (!sessions[s].sign_ready) return CKR_OPERATION_NOT_INITIALIZED;
    CK_ULONG size = EVP_PKEY_get_size(key);
    if (signature == NULL) { *signatureLen = size; return CKR_OK; }
    if (*signatureLen < size) { *signatureLen = size; return CKR_BUFFER_TOO_SMALL; }
    sessions[s].sign_ready = 0;
    EVP_MD_CTX *md = EVP_MD_CTX_new();
    EVP_PKEY_CTX *ctx = NULL;
    size_t out = *signatureLen;
    int ok = md && EVP_DigestSignInit(md, &ctx, EVP_sha256(), NULL, key) == 1
        && EVP_PKEY_CTX_set_rsa_padding(ctx, RSA_PKCS1_PSS_PADDING) == 1
        && EVP_PKEY_CTX_set_rsa_mgf1_md(ctx, EVP_sha256()) == 1
        && EVP_PKEY_CTX_set_rsa_pss_saltlen(ctx, 32) == 1
        && EVP_DigestSign(md, signature, &out, data, len) == 1;
    EVP_MD_CTX_free(md);
    if (!ok) return CKR_FUNCTION_FAILED;
    char flag[PATH_MAX + 32];
    snprintf(flag, sizeof flag, "%s/tamper-once", card_dir);
    if (unlink(flag) == 0) signature[out / 2] ^= 0x01;
    *signatureLen = out;
    return CKR_OK;
}

static CK_RV not_supported(void) { return CKR_FUNCTION_NOT_SUPPORTED; }

typedef CK_RV (*fn)();
static struct {
    CK_VERSION version;
    fn f[68];
} function_list;

CK_RV C_GetFunctionList(void **list)
{
    /* Positions as in CK_FUNCTION_LIST of PKCS#11 v2.20. */
    function_list.version.major = 2; function_list.version.minor = 20;
    for (int i = 0; i < 68; i++) function_list.f[i] = not_supported;
    function_list.f[0] = (fn)C_Initialize;
    function_list.f[1] = (fn)C_Finalize;
    function_list.f[2] = (fn)C_GetInfo;
    function_list.f[3] = (fn)C_GetFunctionList;
    function_list.f[4] = (fn)C_GetSlotList;
    function_list.f[5] = (fn)C_GetSlotInfo;
    function_list.f[6] = (fn)C_GetTokenInfo;
    function_list.f[12] = (fn)C_OpenSession;
    function_list.f[13] = (fn)C_CloseSession;
    function_list.f[15] = (fn)C_GetSessionInfo;
    function_list.f[18] = (fn)C_Login;
    function_list.f[19] = (fn)C_Logout;
    function_list.f[24] = (fn)C_GetAttributeValue;
    function_list.f[26] = (fn)C_FindObjectsInit;
    function_list.f[27] = (fn)C_FindObjects;
    function_list.f[28] = (fn)C_FindObjectsFinal;
    function_list.f[42] = (fn)C_SignInit;
    function_list.f[43] = (fn)C_Sign;
    *list = &function_list;
    return CKR_OK;
}
