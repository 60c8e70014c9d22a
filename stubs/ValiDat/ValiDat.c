/*
 * Stand-in for ValiDat.dll, the maker's native library (licence checks, key processing,
 * engine-service status and restart, directory helpers). Only the entries that 002 configtypes
 * (cfgdefs) and 010 QDBUsers import. Built by stubs/ValiDat/ValiDat.targets into libValiDat.so
 * and mapped from "ValiDat.dll" by the <assembly>.dll.config that the targets file puts beside
 * the importing assembly.
 *
 * Licence entries always refuse: LicenseChecks answers that the licence is invalid and
 * ProcessKey rejects every key. Nothing here makes, accepts or skips a key. The service entries
 * answer as a machine on which the product's services are not installed. The user picker answers
 * as a machine that belongs to no directory domain.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define SCHECK_INVALID 4u                     /* cfgdefs: failure, invalid key-number */
#define HR_SERVICE_DOES_NOT_EXIST 0x80070424u /* HRESULT_FROM_WIN32(ERROR_SERVICE_DOES_NOT_EXIST) */
#define HR_NO_SUCH_DOMAIN 0x8007054Bu         /* HRESULT_FROM_WIN32(ERROR_NO_SUCH_DOMAIN) */
#define HR_E_POINTER 0x80004003u
#define HR_E_NOINTERFACE 0x80004002u

static void put_text(char *buf, int max, const char *text)
{
    if (buf != NULL && max > 0)
        snprintf(buf, (size_t)max, "%s", text);
}

/* Restarts the engine service. The service is not installed here, so the restart fails with
 * the service control manager's "service does not exist" code. */
uint32_t LicDomRestart(void)
{
    return HR_SERVICE_DOES_NOT_EXIST;
}

/* Checks the attendant service: 0 (not running) with a warning, as the service is not
 * installed. */
uint32_t AttendantStarted(char *sWarn, int uiMax)
{
    put_text(sWarn, uiMax, "WARNING: The Attendant service is not installed on this machine.");
    return 0;
}

/* Licence state of the configuration: always an invalid licence. */
uint32_t LicenseChecks(void *Wdb, char *sWarn, int uiMax)
{
    (void)Wdb;
    put_text(sWarn, uiMax, "WARNING: No valid license key is installed. Enter a license key.");
    return SCHECK_INVALID;
}

/* Validates a licence key: every key is rejected, and no licence data is handed back. */
uint32_t ProcessKey(const char *sKey, const char *sKeyUpg, char *sErrDesc, int uiErrMax,
                    uint32_t *uiUpgTyp, uint32_t *uiDomList, int32_t *iDays, void *lpLVL2)
{
    (void)sKey; (void)sKeyUpg; (void)lpLVL2;
    if (uiUpgTyp != NULL) *uiUpgTyp = 0;
    if (uiDomList != NULL) *uiDomList = 0;
    if (iDays != NULL) *iDays = 0;
    put_text(sErrDesc, uiErrMax, "The license key is not valid.");
    return SCHECK_INVALID;
}

/* IADsLargeInteger {9068270B-0939-11D1-8BE1-00C04FD8D503}: IDispatch, then get_HighPart,
 * put_HighPart, get_LowPart, put_LowPart. */
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } guid_t;
static const guid_t IID_IADsLargeInteger =
    { 0x9068270B, 0x0939, 0x11D1, { 0x8B, 0xE1, 0x00, 0xC0, 0x4F, 0xD8, 0xD5, 0x03 } };
typedef struct unk unk;
typedef struct {
    uint32_t (*QueryInterface)(unk *self, const guid_t *iid, void **out);
    uint32_t (*AddRef)(unk *self);
    uint32_t (*Release)(unk *self);
    void *GetTypeInfoCount, *GetTypeInfo, *GetIDsOfNames, *Invoke;
    uint32_t (*get_HighPart)(unk *self, int32_t *v);
    void *put_HighPart;
    uint32_t (*get_LowPart)(unk *self, int32_t *v);
    void *put_LowPart;
} large_int_vtbl;
struct unk { const large_int_vtbl *vtbl; };

/* Splits a directory large integer (a COM IADsLargeInteger) into its high and low halves. */
uint32_t HrReadADLargeInt(unk *ADLarge, int32_t *iHi, int32_t *iLo)
{
    unk *li = NULL;
    uint32_t hr;
    if (ADLarge == NULL || iHi == NULL || iLo == NULL)
        return HR_E_POINTER;
    hr = ADLarge->vtbl->QueryInterface(ADLarge, &IID_IADsLargeInteger, (void **)&li);
    if (hr != 0 || li == NULL)
        return hr != 0 ? hr : HR_E_NOINTERFACE;
    hr = li->vtbl->get_HighPart(li, iHi);
    if (hr == 0)
        hr = li->vtbl->get_LowPart(li, iLo);
    li->vtbl->Release(li);
    return hr;
}

/* Directory user picker: this machine belongs to no directory domain, so nothing can be picked. */
uint32_t HrUserIDPicker(uint64_t hWnd, void **sADDN)
{
    (void)hWnd;
    if (sADDN != NULL)
        *sADDN = NULL;
    return HR_NO_SUCH_DOMAIN;
}
