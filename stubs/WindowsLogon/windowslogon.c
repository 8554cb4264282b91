/*
 * Stand-in for the Windows logon calls that the authentication code makes through P/Invoke on a
 * machine with no domain, no LSA and no Kerberos: the Kerberos service-for-user logons of
 * secur32.dll (LsaLogonUser for a user principal name or a certificate, TranslateName), the
 * password logon and the logon token queries of advapi32.dll (LogonUser, GetTokenInformation,
 * LookupAccountSid), the account calls of netapi32.dll (NetGetDCName, NetUserGetInfo,
 * NetUserModalsGet, NetUserChangePassword) and CloseHandle of kernel32.dll for the tokens.
 *
 * The domain is the users file of stubs/WindowsDomain, named by WINDOWS_DOMAIN_USERS (by default
 * ~/.local/share/WindowsDomain/users): one account a line, "DOMAIN\user:password[:flag,...]" with
 * the flags disabled, locked, expired, mustchange and expiresin=<days>; blank lines and lines that
 * start with # are skipped. As in that stand-in, user@suffix names the account of DOMAIN when the
 * suffix is DOMAIN or starts with "DOMAIN."; the n-th account (from 0) has the SID
 * S-1-5-21-1004336348-1177238915-682003330-<1100+n> and belongs to Domain Users (RID 513). A
 * password that expires (expiresin) is under the domain's maximum password age of 42 days; other
 * passwords never expire. A logon token names its account: 0x70000000 + n, and needs no closing.
 * Built with gcc into libwindowslogon.so; each assembly that imports these libraries gets a dllmap
 * (<assembly>.dll.config) that points them here.
 */
#include <ctype.h>
#include <errno.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#include "utf16.h"

#define MAX_ACCOUNTS 1024
#define MAX_TEXT 256

#define STATUS_SUCCESS 0
#define STATUS_NO_SUCH_USER ((int32_t)0xC0000064)
#define STATUS_ACCOUNT_RESTRICTION ((int32_t)0xC000006E)
#define STATUS_PASSWORD_EXPIRED ((int32_t)0xC0000071)
#define STATUS_ACCOUNT_DISABLED ((int32_t)0xC0000072)
#define STATUS_PASSWORD_MUST_CHANGE ((int32_t)0xC0000224)
#define STATUS_ACCOUNT_LOCKED_OUT ((int32_t)0xC0000234)
#define STATUS_NO_SUCH_PACKAGE ((int32_t)0xC00000FE)
#define STATUS_INVALID_PARAMETER ((int32_t)0xC000000D)

#define ERROR_SUCCESS 0
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_PASSWORD 86
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_LEVEL 124
#define ERROR_NONE_MAPPED 1332
#define ERROR_NO_SUCH_DOMAIN 1355
#define ERROR_LOGON_FAILURE 1326
#define ERROR_PASSWORD_EXPIRED 1330
#define ERROR_ACCOUNT_DISABLED 1331
#define ERROR_NO_SUCH_USER 1317
#define ERROR_PASSWORD_MUST_CHANGE 1907
#define ERROR_ACCOUNT_LOCKED_OUT 1909
#define ERROR_MR_MID_NOT_FOUND 317
#define NERR_UserNotFound 2221
#define NERR_PasswordTooShort 2245
#define NERR_DCNotFound 2453

#define KERBEROS_PACKAGE 2
#define KERB_S4U_LOGON 12
#define KERB_CERTIFICATE_S4U_LOGON 14
#define TOKEN_BASE 0x70000000
#define TOKEN_USER_CLASS 1
#define TOKEN_GROUPS_CLASS 2
#define DOMAIN_USERS_RID 513
#define FIRST_USER_RID 1100
#define MAX_PASSWORD_AGE (42 * 86400)
#define TIMEQ_FOREVER 0xFFFFFFFFu
#define UF_SCRIPT 0x0001
#define UF_ACCOUNTDISABLE 0x0002
#define UF_LOCKOUT 0x0010
#define UF_NORMAL_ACCOUNT 0x0200
#define UF_DONT_EXPIRE_PASSWD 0x10000
#define SID_TYPE_USER 1
#define SID_TYPE_GROUP 2

static const uint32_t DomainSid[] = { 21, 1004336348u, 1177238915u, 682003330u };

typedef struct {
    char domain[MAX_TEXT], user[MAX_TEXT], password[MAX_TEXT];
    char flags[1024];
    int disabled, locked, expired, mustchange, expiresin;
} account_t;

typedef struct { uint16_t Length, MaximumLength; const char *Buffer; } LSA_STRING;
typedef struct { uint16_t Length, MaximumLength; const wchar16 *Buffer; } UNICODE_STRING;
typedef struct { int32_t MessageType; uint32_t Flags; UNICODE_STRING ClientUpn, ClientRealm; } KERB_S4U_LOGON_INFO;
typedef struct { int32_t MessageType; uint32_t Flags; UNICODE_STRING UserPrincipalName, DomainName; uint32_t CertificateLength; const uint8_t *Certificate; } KERB_CERTIFICATE_S4U_LOGON_INFO;
typedef struct { void *Sid; uint32_t Attributes; } SID_AND_ATTRIBUTES;
typedef struct { uint32_t GroupCount; SID_AND_ATTRIBUTES Groups[1]; } TOKEN_GROUPS;
typedef struct { wchar16 *name, *password; uint32_t password_age, priv; wchar16 *home_dir, *comment; uint32_t flags; wchar16 *script_path; } USER_INFO_1;
typedef struct { uint32_t min_passwd_len, max_passwd_age, min_passwd_age, force_logoff, password_hist_len; } USER_MODALS_INFO_0;

static account_t accounts[MAX_ACCOUNTS];

/* ---- text ---- */

static void trim(char *s)
{
    size_t n = strlen(s);
    char *start = s;
    while (n > 0 && isspace((unsigned char)s[n - 1])) s[--n] = 0;
    while (*start && isspace((unsigned char)*start)) start++;
    memmove(s, start, strlen(start) + 1);
}

/* ---- the users file ---- */

static void users_file(char *path, size_t size)
{
    const char *file = getenv("WINDOWS_DOMAIN_USERS");
    const char *home = getenv("HOME");
    if (file && *file) snprintf(path, size, "%s", file);
    else snprintf(path, size, "%s/.local/share/WindowsDomain/users", home ? home : ".");
}

static int load_accounts(void)
{
    char path[4096], line[2048];
    int count = 0;
    FILE *f;
    users_file(path, sizeof path);
    if (!(f = fopen(path, "r"))) return 0;
    while (count < MAX_ACCOUNTS && fgets(line, sizeof line, f)) {
        account_t *a = &accounts[count];
        char *name, *password, *flags, *slash, *flag;
        line[strcspn(line, "\r\n")] = 0;
        trim(line);
        if (!*line || *line == '#') continue;
        memset(a, 0, sizeof *a);
        a->expiresin = -1;
        name = line;
        if (!(password = strchr(name, ':'))) continue;
        *password++ = 0;
        if ((flags = strchr(password, ':'))) *flags++ = 0;
        if (!(slash = strchr(name, '\\'))) continue;
        *slash = 0;
        snprintf(a->domain, MAX_TEXT, "%s", name);
        snprintf(a->user, MAX_TEXT, "%s", slash + 1);
        trim(a->domain);
        trim(a->user);
        snprintf(a->password, MAX_TEXT, "%s", password);
        snprintf(a->flags, sizeof a->flags, "%s", flags ? flags : "");
        for (flag = flags ? strtok(flags, ",") : NULL; flag; flag = strtok(NULL, ",")) {
            trim(flag);
            if (!strcasecmp(flag, "disabled")) a->disabled = 1;
            else if (!strcasecmp(flag, "locked")) a->locked = 1;
            else if (!strcasecmp(flag, "expired")) a->expired = 1;
            else if (!strcasecmp(flag, "mustchange")) a->mustchange = 1;
            else if (!strncasecmp(flag, "expiresin=", 10)) a->expiresin = atoi(flag + 10);
        }
        count++;
    }
    fclose(f);
    return count;
}

/* Writes the accounts back in the users file's form (comments and blank lines are not kept). */
static int save_accounts(int count)
{
    char path[4096];
    FILE *f;
    int i;
    users_file(path, sizeof path);
    if (!(f = fopen(path, "w"))) return 0;
    for (i = 0; i < count; i++) {
        fprintf(f, "%s\\%s:%s%s%s\n", accounts[i].domain, accounts[i].user, accounts[i].password,
                accounts[i].flags[0] ? ":" : "", accounts[i].flags);
    }
    fclose(f);
    return 1;
}

static int domain_matches(const account_t *a, const char *domain)
{
    size_t n = strlen(a->domain);
    return !strcasecmp(a->domain, domain) || (!strncasecmp(a->domain, domain, n) && domain[n] == '.');
}

/* DOMAIN\user, or user@suffix, or a bare user name qualified by the realm. */
static int find_account(const char *name, const char *realm, int count)
{
    char user[MAX_TEXT], domain[MAX_TEXT];
    const char *at = strchr(name, '@'), *slash = strchr(name, '\\');
    int i;
    if (slash) {
        snprintf(domain, sizeof domain, "%.*s", (int)(slash - name), name);
        snprintf(user, sizeof user, "%s", slash + 1);
    } else if (at) {
        snprintf(user, sizeof user, "%.*s", (int)(at - name), name);
        snprintf(domain, sizeof domain, "%s", at + 1);
    } else {
        snprintf(user, sizeof user, "%s", name);
        snprintf(domain, sizeof domain, "%s", realm ? realm : "");
    }
    for (i = 0; i < count; i++) {
        if (!strcasecmp(accounts[i].user, user) && domain_matches(&accounts[i], domain)) return i;
    }
    return -1;
}

static int account_of_token(intptr_t token, int count)
{
    intptr_t index = token - TOKEN_BASE;
    return (index >= 0 && index < count) ? (int)index : -1;
}

/* ---- SIDs ---- */

static size_t sid_size(void) { return 8 + 4 * 5; }

static void write_sid(uint8_t *out, uint32_t rid)
{
    int i;
    out[0] = 1;
    out[1] = 5;
    memset(out + 2, 0, 6);
    out[7] = 5;
    for (i = 0; i < 4; i++) memcpy(out + 8 + 4 * i, &DomainSid[i], 4);
    memcpy(out + 8 + 16, &rid, 4);
}

/* The relative id of a SID of the domain, or -1. */
static int64_t rid_of(const uint8_t *sid)
{
    uint32_t rid;
    int i;
    if (!sid || sid[0] != 1 || sid[1] != 5 || sid[7] != 5) return -1;
    for (i = 0; i < 4; i++) {
        uint32_t part;
        memcpy(&part, sid + 8 + 4 * i, 4);
        if (part != DomainSid[i]) return -1;
    }
    memcpy(&rid, sid + 24, 4);
    return rid;
}

/* ---- kernel32 ---- */

int CloseHandle(intptr_t handle)
{
    return handle != 0 && handle != -1;
}

/* ---- advapi32 ---- */

int AllocateLocallyUniqueId(uint32_t *luid)
{
    static uint32_t next = 0x1000;
    luid[0] = __sync_add_and_fetch(&next, 1);
    luid[1] = 0;
    return 1;
}

int32_t LsaNtStatusToWinError(int32_t status)
{
    switch (status) {
    case STATUS_SUCCESS: return ERROR_SUCCESS;
    case STATUS_NO_SUCH_USER: return ERROR_NO_SUCH_USER;
    case STATUS_ACCOUNT_RESTRICTION: return 1327;
    case STATUS_PASSWORD_EXPIRED: return ERROR_PASSWORD_EXPIRED;
    case STATUS_ACCOUNT_DISABLED: return ERROR_ACCOUNT_DISABLED;
    case STATUS_PASSWORD_MUST_CHANGE: return ERROR_PASSWORD_MUST_CHANGE;
    case STATUS_ACCOUNT_LOCKED_OUT: return ERROR_ACCOUNT_LOCKED_OUT;
    case STATUS_NO_SUCH_PACKAGE: return 1364;
    case STATUS_INVALID_PARAMETER: return 87;
    default: return ERROR_MR_MID_NOT_FOUND;
    }
}

/* A password logon: the password is checked first, then the state of the account. */
int LogonUserW(const wchar16 *username, const wchar16 *domain, const wchar16 *password, uint32_t logonType,
               uint32_t provider, intptr_t *token)
{
    char user[MAX_TEXT], realm[MAX_TEXT], secret[MAX_TEXT], name[2 * MAX_TEXT];
    int count = load_accounts(), index;
    (void)logonType; (void)provider;
    *token = 0;
    to_utf8(username, (size_t)-1, user, sizeof user);
    to_utf8(domain, (size_t)-1, realm, sizeof realm);
    to_utf8(password, (size_t)-1, secret, sizeof secret);
    if (realm[0] && !strchr(user, '@')) snprintf(name, sizeof name, "%s\\%s", realm, user);
    else snprintf(name, sizeof name, "%s", user);
    index = find_account(name, NULL, count);
    if (index < 0 || strcmp(accounts[index].password, secret) != 0) { errno = ERROR_LOGON_FAILURE; return 0; }
    if (accounts[index].disabled) { errno = ERROR_ACCOUNT_DISABLED; return 0; }
    if (accounts[index].locked) { errno = ERROR_ACCOUNT_LOCKED_OUT; return 0; }
    if (accounts[index].expired) { errno = ERROR_PASSWORD_EXPIRED; return 0; }
    if (accounts[index].mustchange) { errno = ERROR_PASSWORD_MUST_CHANGE; return 0; }
    *token = TOKEN_BASE + index;
    errno = 0;
    return 1;
}

/* TokenUser: the account's SID; TokenGroups: Domain Users. */
int GetTokenInformation(intptr_t token, int32_t infoClass, uint8_t *info, uint32_t length, uint32_t *returnLength)
{
    int index = account_of_token(token, load_accounts());
    uint32_t needed;
    if (index < 0) { errno = 6; return 0; }
    if (infoClass == TOKEN_USER_CLASS) {
        needed = sizeof(SID_AND_ATTRIBUTES) + sid_size();
        *returnLength = needed;
        if (!info || length < needed) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
        ((SID_AND_ATTRIBUTES *)info)->Sid = info + sizeof(SID_AND_ATTRIBUTES);
        ((SID_AND_ATTRIBUTES *)info)->Attributes = 0;
        write_sid(info + sizeof(SID_AND_ATTRIBUTES), FIRST_USER_RID + index);
        return 1;
    }
    if (infoClass == TOKEN_GROUPS_CLASS) {
        size_t header = offsetof(TOKEN_GROUPS, Groups);
        needed = header + sizeof(SID_AND_ATTRIBUTES) + sid_size();
        *returnLength = needed;
        if (!info || length < needed) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
        *(uint32_t *)info = 1;
        ((SID_AND_ATTRIBUTES *)(info + header))->Sid = info + header + sizeof(SID_AND_ATTRIBUTES);
        ((SID_AND_ATTRIBUTES *)(info + header))->Attributes = 7;
        write_sid(info + header + sizeof(SID_AND_ATTRIBUTES), DOMAIN_USERS_RID);
        return 1;
    }
    errno = 87;
    return 0;
}

static int copy_out(const char *text, wchar16 *out, uint32_t *size)
{
    size_t needed = to_utf16(text, NULL);
    if (!out || *size < needed) { *size = (uint32_t)needed; return 0; }
    to_utf16(text, out);
    *size = (uint32_t)needed - 1;
    return 1;
}

int LookupAccountSidW(const wchar16 *system, const uint8_t *sid, wchar16 *name, uint32_t *nameSize,
                      wchar16 *domain, uint32_t *domainSize, int32_t *use)
{
    int count = load_accounts();
    int64_t rid = rid_of(sid);
    const char *accountName, *domainName;
    int fits;
    (void)system;
    if (rid == DOMAIN_USERS_RID && count > 0) {
        accountName = "Domain Users";
        domainName = accounts[0].domain;
        *use = SID_TYPE_GROUP;
    } else if (rid >= FIRST_USER_RID && rid < FIRST_USER_RID + count) {
        accountName = accounts[rid - FIRST_USER_RID].user;
        domainName = accounts[rid - FIRST_USER_RID].domain;
        *use = SID_TYPE_USER;
    } else {
        errno = ERROR_NONE_MAPPED;
        return 0;
    }
    fits = copy_out(accountName, name, nameSize);
    fits = copy_out(domainName, domain, domainSize) && fits;
    if (!fits) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
    return 1;
}

/* ---- secur32 ---- */

int32_t LsaConnectUntrusted(intptr_t *handle)
{
    *handle = 1;
    return STATUS_SUCCESS;
}

int32_t LsaRegisterLogonProcess(const LSA_STRING *name, intptr_t *handle, intptr_t *securityMode)
{
    (void)name;
    *securityMode = 0;
    return LsaConnectUntrusted(handle);
}

int32_t LsaDeregisterLogonProcess(intptr_t handle)
{
    (void)handle;
    return STATUS_SUCCESS;
}

int32_t LsaFreeReturnBuffer(void *buffer)
{
    free(buffer);
    return STATUS_SUCCESS;
}

int32_t LsaLookupAuthenticationPackage(intptr_t handle, const LSA_STRING *name, uint32_t *package)
{
    (void)handle;
    if (name && name->Buffer && name->Length == 8 && !strncasecmp(name->Buffer, "Kerberos", 8)) {
        *package = KERBEROS_PACKAGE;
        return STATUS_SUCCESS;
    }
    return STATUS_NO_SUCH_PACKAGE;
}

/* Reads a DER length at *p; returns -1 past the end. */
static long der_length(const uint8_t **p, const uint8_t *end)
{
    long length = 0;
    int n;
    if (*p >= end) return -1;
    if (!(**p & 0x80)) return *(*p)++;
    n = *(*p)++ & 0x7F;
    while (n-- > 0 && *p < end) length = (length << 8) | *(*p)++;
    return length;
}

/* Finds the string that follows the encoded object identifier oid (the last one, when several),
 * looking into the value of the element that follows it. */
static int der_string_after(const uint8_t *der, size_t size, const uint8_t *oid, size_t oidSize, char *out, size_t outSize)
{
    const uint8_t *end = der + size, *p;
    int found = 0;
    for (p = der; p + oidSize <= end; p++) {
        const uint8_t *q = p + oidSize;
        int depth;
        if (memcmp(p, oid, oidSize) != 0) continue;
        for (depth = 0; depth < 3 && q < end; depth++) {
            uint8_t tag = *q++;
            long length = der_length(&q, end);
            if (length < 0 || q + length > end) break;
            if (tag == 0x0C || tag == 0x13 || tag == 0x16 || tag == 0x1E) {
                if (tag == 0x1E) {
                    long i;
                    size_t n = 0;
                    for (i = 0; i + 1 < length && n + 1 < outSize; i += 2) out[n++] = (char)q[i + 1];
                    out[n] = 0;
                } else {
                    snprintf(out, outSize, "%.*s", (int)length, (const char *)q);
                }
                found = 1;
                break;
            }
            if (!(tag & 0x20) && (tag & 0xC0) != 0x80) break;
        }
    }
    return found;
}

/* The certificate's account: the user principal name of its subject alternative name, else the
 * common name of its subject, in the realm of the domain hint when it names none. */
static int find_certificate_account(const uint8_t *der, size_t size, const char *domainHint, int count)
{
    static const uint8_t UpnOid[] = { 0x06, 0x0A, 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x14, 0x02, 0x03 };
    static const uint8_t CommonNameOid[] = { 0x06, 0x03, 0x55, 0x04, 0x03 };
    char name[MAX_TEXT];
    int i;
    if (der_string_after(der, size, UpnOid, sizeof UpnOid, name, sizeof name)) return find_account(name, domainHint, count);
    if (!der_string_after(der, size, CommonNameOid, sizeof CommonNameOid, name, sizeof name)) return -1;
    if (strchr(name, '@') || strchr(name, '\\') || (domainHint && *domainHint)) return find_account(name, domainHint, count);
    for (i = 0; i < count; i++) {
        if (!strcasecmp(accounts[i].user, name)) return i;
    }
    return -1;
}

int32_t LsaLogonUser(intptr_t handle, const LSA_STRING *origin, int32_t logonType, uint32_t package,
                     const void *info, uint32_t infoLength, const void *localGroups, const void *source,
                     void **profile, uint32_t *profileLength, uint32_t *logonId, intptr_t *token,
                     void *quotas, int32_t *subStatus)
{
    char upn[MAX_TEXT], realm[MAX_TEXT];
    int count = load_accounts(), index = -1;
    const account_t *a;
    (void)handle; (void)origin; (void)logonType; (void)localGroups; (void)source;
    *profile = NULL;
    *profileLength = 0;
    *token = 0;
    *subStatus = 0;
    logonId[0] = logonId[1] = 0;
    memset(quotas, 0, 6 * sizeof(intptr_t));
    if (package != KERBEROS_PACKAGE || !info || infoLength < sizeof(int32_t)) return STATUS_INVALID_PARAMETER;
    if (*(const int32_t *)info == KERB_S4U_LOGON) {
        const KERB_S4U_LOGON_INFO *s4u = info;
        to_utf8(s4u->ClientUpn.Buffer, s4u->ClientUpn.Length / 2, upn, sizeof upn);
        to_utf8(s4u->ClientRealm.Buffer, s4u->ClientRealm.Length / 2, realm, sizeof realm);
        index = find_account(upn, realm, count);
    } else if (*(const int32_t *)info == KERB_CERTIFICATE_S4U_LOGON) {
        const KERB_CERTIFICATE_S4U_LOGON_INFO *s4u = info;
        to_utf8(s4u->DomainName.Buffer, s4u->DomainName.Length / 2, realm, sizeof realm);
        index = find_certificate_account(s4u->Certificate, s4u->CertificateLength, realm, count);
    } else {
        return STATUS_INVALID_PARAMETER;
    }
    if (index < 0) return STATUS_NO_SUCH_USER;
    a = &accounts[index];
    if (a->locked) return STATUS_ACCOUNT_LOCKED_OUT;
    if (a->disabled) { *subStatus = STATUS_ACCOUNT_DISABLED; return STATUS_ACCOUNT_RESTRICTION; }
    if (a->expired) { *subStatus = STATUS_PASSWORD_EXPIRED; return STATUS_ACCOUNT_RESTRICTION; }
    if (a->mustchange) { *subStatus = STATUS_PASSWORD_MUST_CHANGE; return STATUS_ACCOUNT_RESTRICTION; }
    *profile = calloc(1, 16);
    *profileLength = 16;
    AllocateLocallyUniqueId(logonId);
    *token = TOKEN_BASE + index;
    return STATUS_SUCCESS;
}

/* NameSamCompatible (2) to NameUserPrincipal (8): DOMAIN\user gives user@DOMAIN. The strings
 * cross as the platform's narrow text (CharSet.Auto). */
int TranslateName(const char *accountName, int32_t from, int32_t to, char *translated, uint32_t *size)
{
    char upn[2 * MAX_TEXT];
    int index;
    if (from != 2 || to != 8) { errno = 87; return 0; }
    index = find_account(accountName, NULL, load_accounts());
    if (index < 0) { errno = ERROR_NO_SUCH_USER; return 0; }
    snprintf(upn, sizeof upn, "%s@%s", accounts[index].user, accounts[index].domain);
    if (!translated || *size < strlen(upn) + 1) { *size = (uint32_t)strlen(upn) + 1; errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
    strcpy(translated, upn);
    *size = (uint32_t)strlen(upn) + 1;
    return 1;
}

/* ---- netapi32 ---- */

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return ERROR_SUCCESS;
}

/* The domain's controller is named after the domain. */
int NetGetDCName(const wchar16 *server, const wchar16 *domain, wchar16 **dcName)
{
    char name[MAX_TEXT], dc[MAX_TEXT + 8];
    int count = load_accounts(), i;
    (void)server;
    to_utf8(domain, (size_t)-1, name, sizeof name);
    for (i = 0; i < count; i++) {
        if (domain_matches(&accounts[i], name)) {
            snprintf(dc, sizeof dc, "\\\\%s-DC", accounts[i].domain);
            *dcName = malloc(to_utf16(dc, NULL) * sizeof(wchar16));
            to_utf16(dc, *dcName);
            return ERROR_SUCCESS;
        }
    }
    *dcName = NULL;
    return NERR_DCNotFound;
}

/* The account of user in the domain of the controller server ("\\DOMAIN-DC"). */
static int find_on_server(const wchar16 *server, const wchar16 *user, int count)
{
    char dc[MAX_TEXT], name[MAX_TEXT], qualified[2 * MAX_TEXT];
    char *start, *suffix;
    to_utf8(server, (size_t)-1, dc, sizeof dc);
    to_utf8(user, (size_t)-1, name, sizeof name);
    for (start = dc; *start == '\\'; start++) {}
    if ((suffix = strstr(start, "-DC"))) *suffix = 0;
    snprintf(qualified, sizeof qualified, "%s\\%s", start, name);
    return find_account(qualified, NULL, count);
}

int NetUserGetInfo(const wchar16 *server, const wchar16 *user, uint32_t level, uint8_t **buffer)
{
    int count = load_accounts(), index;
    USER_INFO_1 *info;
    size_t nameSize;
    *buffer = NULL;
    if (level != 1) return ERROR_INVALID_LEVEL;
    if ((index = find_on_server(server, user, count)) < 0) return NERR_UserNotFound;
    nameSize = to_utf16(accounts[index].user, NULL);
    info = calloc(1, sizeof *info + nameSize * sizeof(wchar16));
    info->name = (wchar16 *)(info + 1);
    to_utf16(accounts[index].user, info->name);
    info->priv = 1;
    info->flags = UF_SCRIPT | UF_NORMAL_ACCOUNT
        | (accounts[index].disabled ? UF_ACCOUNTDISABLE : 0)
        | (accounts[index].locked ? UF_LOCKOUT : 0)
        | (accounts[index].expiresin < 0 ? UF_DONT_EXPIRE_PASSWD : 0);
    info->password_age = accounts[index].expiresin < 0 ? 0
        : (uint32_t)(MAX_PASSWORD_AGE - (accounts[index].expiresin > 42 ? 42 : accounts[index].expiresin) * 86400);
    *buffer = (uint8_t *)info;
    return ERROR_SUCCESS;
}

int NetUserModalsGet(const wchar16 *server, uint32_t level, uint8_t **buffer)
{
    USER_MODALS_INFO_0 *info;
    (void)server;
    *buffer = NULL;
    if (level != 0) return ERROR_INVALID_LEVEL;
    info = calloc(1, sizeof *info);
    info->max_passwd_age = MAX_PASSWORD_AGE;
    info->force_logoff = TIMEQ_FOREVER;
    *buffer = (uint8_t *)info;
    return ERROR_SUCCESS;
}

/* The old password must be the account's; the new one must not be empty or the old one. */
int NetUserChangePassword(const wchar16 *domain, const wchar16 *user, const wchar16 *oldPassword, const wchar16 *newPassword)
{
    char realm[MAX_TEXT], name[MAX_TEXT], qualified[2 * MAX_TEXT], old[MAX_TEXT], next[MAX_TEXT], flags[1024], *flag;
    int count = load_accounts(), index;
    to_utf8(domain, (size_t)-1, realm, sizeof realm);
    to_utf8(user, (size_t)-1, name, sizeof name);
    to_utf8(oldPassword, (size_t)-1, old, sizeof old);
    to_utf8(newPassword, (size_t)-1, next, sizeof next);
    snprintf(qualified, sizeof qualified, "%s\\%s", realm, name);
    if ((index = find_account(qualified, NULL, count)) < 0) return NERR_UserNotFound;
    if (strcmp(accounts[index].password, old) != 0) return ERROR_INVALID_PASSWORD;
    if (accounts[index].disabled || accounts[index].locked) return ERROR_ACCESS_DENIED;
    if (!next[0] || !strcmp(next, old)) return NERR_PasswordTooShort;
    snprintf(accounts[index].password, MAX_TEXT, "%s", next);
    snprintf(flags, sizeof flags, "%s", accounts[index].flags);
    accounts[index].flags[0] = 0;
    for (flag = strtok(flags, ","); flag; flag = strtok(NULL, ",")) {
        trim(flag);
        if (!strcasecmp(flag, "expired") || !strcasecmp(flag, "mustchange")) continue;
        if (accounts[index].flags[0]) strcat(accounts[index].flags, ",");
        strcat(accounts[index].flags, flag);
    }
    return save_accounts(count) ? ERROR_SUCCESS : ERROR_ACCESS_DENIED;
}
