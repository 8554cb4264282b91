/* Stand-in: the local group calls of the Windows network management library (NetAPI32.dll) that
 * the code makes through P/Invoke, for machines without it. Each local group is a file named after
 * the group in the folder that LOCAL_GROUPS_ROOT names (by default LocalGroups in the user's local
 * application data): its first line is the group's comment, each further line a member. Strings
 * cross as UTF-16, as the callers marshal them; the files hold UTF-8. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#include "../WindowsLogon/utf16.h"

#define NERR_Success 0
#define ERROR_ACCESS_DENIED 5
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_INVALID_LEVEL 124
#define ERROR_NO_SUCH_ALIAS 1376
#define ERROR_MEMBER_NOT_IN_ALIAS 1377
#define ERROR_MEMBER_IN_ALIAS 1378
#define ERROR_ALIAS_EXISTS 1379

typedef struct { wchar16 *name; wchar16 *comment; } LOCALGROUP_INFO_1;
typedef struct { wchar16 *domainandname; } LOCALGROUP_MEMBERS_INFO_3;

#define MAX_MEMBERS 1024
#define MAX_TEXT 1024

typedef struct {
    char comment[MAX_TEXT];
    int count;
    char members[MAX_MEMBERS][MAX_TEXT];
} group_t;


static void group_path(const char *name, char *path, size_t size)
{
    const char *root = getenv("LOCAL_GROUPS_ROOT");
    char fallback[MAX_TEXT];
    if (!root || !*root) {
        const char *home = getenv("HOME");
        snprintf(fallback, sizeof fallback, "%s/.local/share/LocalGroups", home ? home : ".");
        root = fallback;
    }
    mkdir(root, 0755);
    snprintf(path, size, "%s/%s", root, name);
}

/* Reads the group; returns 0 when it does not exist. */
static int read_group(const char *name, group_t *group)
{
    char path[2 * MAX_TEXT], line[MAX_TEXT];
    FILE *f;
    group_path(name, path, sizeof path);
    if (!(f = fopen(path, "r"))) return 0;
    memset(group, 0, sizeof *group);
    if (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\n")] = 0;
        strcpy(group->comment, line);
    }
    while (group->count < MAX_MEMBERS && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\n")] = 0;
        if (*line) strcpy(group->members[group->count++], line);
    }
    fclose(f);
    return 1;
}

static int write_group(const char *name, const group_t *group)
{
    char path[2 * MAX_TEXT];
    FILE *f;
    int i;
    group_path(name, path, sizeof path);
    if (!(f = fopen(path, "w"))) return ERROR_ACCESS_DENIED;
    fprintf(f, "%s\n", group->comment);
    for (i = 0; i < group->count; i++) fprintf(f, "%s\n", group->members[i]);
    fclose(f);
    return NERR_Success;
}

static int find_member(const group_t *group, const char *member)
{
    int i;
    for (i = 0; i < group->count; i++)
        if (strcasecmp(group->members[i], member) == 0) return i;
    return -1;
}

int NetLocalGroupAdd(const wchar16 *servername, int level, LOCALGROUP_INFO_1 *buf, uint32_t *param_err)
{
    char name[MAX_TEXT];
    group_t group;
    (void)servername;
    if (param_err) *param_err = 0;
    if (level != 1) return ERROR_INVALID_LEVEL;
    to_utf8(buf->name, (size_t)-1, name, sizeof name);
    if (read_group(name, &group)) return ERROR_ALIAS_EXISTS;
    memset(&group, 0, sizeof group);
    to_utf8(buf->comment, (size_t)-1, group.comment, sizeof group.comment);
    return write_group(name, &group);
}

int NetLocalGroupDel(const wchar16 *servername, const wchar16 *groupname)
{
    char name[MAX_TEXT], path[2 * MAX_TEXT];
    group_t group;
    (void)servername;
    to_utf8(groupname, (size_t)-1, name, sizeof name);
    if (!read_group(name, &group)) return ERROR_NO_SUCH_ALIAS;
    group_path(name, path, sizeof path);
    return remove(path) == 0 ? NERR_Success : ERROR_ACCESS_DENIED;
}

int NetLocalGroupAddMembers(const wchar16 *servername, const wchar16 *groupname, int level, LOCALGROUP_MEMBERS_INFO_3 *buf, int totalentries)
{
    char name[MAX_TEXT], member[MAX_TEXT];
    group_t *group = calloc(1, sizeof *group);
    int i, result = NERR_Success;
    (void)servername;
    if (!group) return ERROR_NOT_ENOUGH_MEMORY;
    if (level != 3) { free(group); return ERROR_INVALID_LEVEL; }
    to_utf8(groupname, (size_t)-1, name, sizeof name);
    if (!read_group(name, group)) { free(group); return ERROR_NO_SUCH_ALIAS; }
    for (i = 0; i < totalentries && result == NERR_Success; i++) {
        to_utf8(buf[i].domainandname, (size_t)-1, member, sizeof member);
        if (find_member(group, member) >= 0) result = ERROR_MEMBER_IN_ALIAS;
        else if (group->count < MAX_MEMBERS) strcpy(group->members[group->count++], member);
    }
    if (result == NERR_Success) result = write_group(name, group);
    free(group);
    return result;
}

int NetLocalGroupDelMembers(const wchar16 *servername, const wchar16 *groupname, int level, LOCALGROUP_MEMBERS_INFO_3 *buf, int totalentries)
{
    char name[MAX_TEXT], member[MAX_TEXT];
    group_t *group = calloc(1, sizeof *group);
    int i, index, result = NERR_Success;
    (void)servername;
    if (!group) return ERROR_NOT_ENOUGH_MEMORY;
    if (level != 3) { free(group); return ERROR_INVALID_LEVEL; }
    to_utf8(groupname, (size_t)-1, name, sizeof name);
    if (!read_group(name, group)) { free(group); return ERROR_NO_SUCH_ALIAS; }
    for (i = 0; i < totalentries && result == NERR_Success; i++) {
        to_utf8(buf[i].domainandname, (size_t)-1, member, sizeof member);
        if ((index = find_member(group, member)) < 0) result = ERROR_MEMBER_NOT_IN_ALIAS;
        else {
            memmove(group->members[index], group->members[index + 1], (size_t)(group->count - index - 1) * MAX_TEXT);
            group->count--;
        }
    }
    if (result == NERR_Success) result = write_group(name, group);
    free(group);
    return result;
}

/* Returns the members as one block: the LOCALGROUP_MEMBERS_INFO_3 array, then the strings. */
int NetLocalGroupGetMembers(const wchar16 *servername, const wchar16 *localgroupname, int level, void **bufptr,
                            int prefmaxlen, int *entriesread, int *totalentries, int *resume_handle)
{
    char name[MAX_TEXT];
    group_t *group = calloc(1, sizeof *group);
    size_t size, chars = 0;
    int i;
    LOCALGROUP_MEMBERS_INFO_3 *entries;
    wchar16 *text;
    (void)servername; (void)prefmaxlen; (void)resume_handle;
    *bufptr = NULL;
    *entriesread = *totalentries = 0;
    if (!group) return ERROR_NOT_ENOUGH_MEMORY;
    if (level != 3) { free(group); return ERROR_INVALID_LEVEL; }
    to_utf8(localgroupname, (size_t)-1, name, sizeof name);
    if (!read_group(name, group)) { free(group); return ERROR_NO_SUCH_ALIAS; }
    for (i = 0; i < group->count; i++) chars += to_utf16(group->members[i], NULL);
    size = group->count * sizeof(LOCALGROUP_MEMBERS_INFO_3) + chars * sizeof(wchar16);
    entries = malloc(size ? size : 1);
    if (!entries) { free(group); return ERROR_NOT_ENOUGH_MEMORY; }
    text = (wchar16 *)(entries + group->count);
    for (i = 0; i < group->count; i++) {
        entries[i].domainandname = text;
        text += to_utf16(group->members[i], text);
    }
    *bufptr = entries;
    *entriesread = *totalentries = group->count;
    free(group);
    return NERR_Success;
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return NERR_Success;
}
