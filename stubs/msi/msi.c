/*
 * Stand-in for Windows Installer (msi.dll) on a machine that has none. It installs nothing: it
 * records which products are installed, and answers later questions from that record.
 *
 * A package is the Property table of an MSI database in the text form that MsiDatabaseExport
 * writes (Property.idt: two header lines and a key line, then one "Name<TAB>Value" row per
 * property); its ProductCode, UpgradeCode, ProductVersion and ProductName describe the product.
 * Installed products are lines of the file "products" in the folder that WINDOWS_INSTALLER_ROOT
 * names (by default ~/.local/share/WindowsInstaller):
 *   ProductCode<TAB>UpgradeCode<TAB>ProductVersion<TAB>ProductName<TAB>package path<TAB>command line
 * MsiInstallProduct adds or replaces the product's line (REMOVE=ALL on its command line removes
 * it), MsiConfigureProductEx with INSTALLSTATE_ABSENT removes it. A database can be queried with
 * SELECT `Value` FROM `Property` [WHERE `Property` = 'Name']. Built into libmsi.so, which Mono
 * finds beside the assembly that imports "msi.dll".
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_OPEN_FAILED 110
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_UNKNOWN_PRODUCT 1605
#define ERROR_UNKNOWN_PROPERTY 1608
#define ERROR_BAD_QUERY_SYNTAX 1615
#define ERROR_INSTALL_PACKAGE_OPEN_FAILED 1619
#define ERROR_INSTALL_PACKAGE_INVALID 1620
#define INSTALLSTATE_UNKNOWN (-1)
#define INSTALLSTATE_ABSENT 2
#define INSTALLSTATE_DEFAULT 5
#define INSTALLMESSAGE_INFO 0x04000000
#define INSTALLMESSAGE_INITIALIZE 0x0C000000
#define INSTALLMESSAGE_TERMINATE 0x0D000000
#define MAX_HANDLES 256
#define MAX_ROWS 512
#define LINE 4096

typedef int (*INSTALLUI_HANDLER)(void *context, unsigned int message_type, const char *message);

typedef struct { char *name; char *value; } ROW;
typedef struct { int kind; int rows; ROW row[MAX_ROWS]; char *where; int next; int db; char *field; } HANDLE;
enum { FREE, DATABASE, VIEW, RECORD };

static HANDLE handles[MAX_HANDLES];
static INSTALLUI_HANDLER ui_handler;
static void *ui_context;
static int ui_level = 1;
static char log_file[LINE];

static int new_handle(int kind)
{
    for (int h = 1; h < MAX_HANDLES; h++)
        if (handles[h].kind == FREE) { memset(&handles[h], 0, sizeof handles[h]); handles[h].kind = kind; return h; }
    return 0;
}

static HANDLE *get(int h, int kind)
{
    return (h > 0 && h < MAX_HANDLES && handles[h].kind == kind) ? &handles[h] : NULL;
}

static void chomp(char *s)
{
    size_t n = strlen(s);
    while (n > 0 && (s[n - 1] == '\n' || s[n - 1] == '\r')) s[--n] = 0;
}

/* Reads the Property rows of a package; returns the row count, or -1 when it cannot be read. */
static int read_package(const char *path, ROW *rows)
{
    FILE *f = fopen(path, "r");
    if (!f) return -1;
    char line[LINE];
    int n = 0, number = 0;
    while (fgets(line, sizeof line, f) && n < MAX_ROWS) {
        chomp(line);
        if (++number <= 3) continue;
        char *tab = strchr(line, '\t');
        if (!tab) continue;
        *tab = 0;
        rows[n].name = strdup(line);
        rows[n].value = strdup(tab + 1);
        n++;
    }
    fclose(f);
    return n;
}

static const char *lookup(ROW *rows, int n, const char *name)
{
    for (int i = 0; i < n; i++)
        if (strcmp(rows[i].name, name) == 0) return rows[i].value;
    return "";
}

static void free_rows(ROW *rows, int n)
{
    for (int i = 0; i < n; i++) { free(rows[i].name); free(rows[i].value); }
}

static void store_path(char *path, size_t size)
{
    const char *root = getenv("WINDOWS_INSTALLER_ROOT");
    char folder[LINE];
    if (root && *root) snprintf(folder, sizeof folder, "%s", root);
    else snprintf(folder, sizeof folder, "%s/.local/share/WindowsInstaller", getenv("HOME") ? getenv("HOME") : "/tmp");
    char partial[LINE];
    for (char *p = folder + 1; *p; p++)
        if (*p == '/') { snprintf(partial, (size_t)(p - folder) + 1, "%s", folder); mkdir(partial, 0755); }
    mkdir(folder, 0755);
    snprintf(path, size, "%s/products", folder);
}

/* Finds field 0 (product code) or field 1 (upgrade code) equal to key, skipping `skip` matches;
 * copies the whole line into found. */
static int find_product(int field, const char *key, int skip, char *found)
{
    char path[LINE], line[LINE];
    store_path(path, sizeof path);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        chomp(line);
        char copy[LINE];
        snprintf(copy, sizeof copy, "%s", line);
        char *value = strtok(copy, "\t");
        for (int i = 0; i < field && value; i++) value = strtok(NULL, "\t");
        if (value && strcasecmp(value, key) == 0 && skip-- == 0) {
            snprintf(found, LINE, "%s", line);
            fclose(f);
            return 1;
        }
    }
    fclose(f);
    return 0;
}

/* Rewrites the product file without the product's line, and with new_line when given. */
static void write_product(const char *product_code, const char *new_line)
{
    char path[LINE], temp[LINE], line[LINE];
    store_path(path, sizeof path);
    snprintf(temp, sizeof temp, "%s.new", path);
    FILE *out = fopen(temp, "w");
    if (!out) return;
    FILE *in = fopen(path, "r");
    size_t length = strlen(product_code);
    while (in && fgets(line, sizeof line, in)) {
        if (strncasecmp(line, product_code, length) == 0 && line[length] == '\t') continue;
        fputs(line, out);
    }
    if (in) fclose(in);
    if (new_line) fprintf(out, "%s\n", new_line);
    fclose(out);
    rename(temp, path);
}

static void log_line(const char *format, const char *a, const char *b)
{
    if (!*log_file) return;
    FILE *f = fopen(log_file, "a");
    if (!f) return;
    fprintf(f, format, a, b);
    fputc('\n', f);
    fclose(f);
}

static void notify(unsigned int type, const char *message)
{
    if (ui_handler) ui_handler(ui_context, type, message);
}

static int copy_out(const char *value, char *buffer, int *size)
{
    int length = (int)strlen(value);
    if (!buffer) { *size = length; return ERROR_SUCCESS; }
    if (length >= *size) { *size = length; return ERROR_MORE_DATA; }
    memcpy(buffer, value, (size_t)length + 1);
    *size = length;
    return ERROR_SUCCESS;
}

/* True when the command line sets name (ignoring case) to value (ignoring case and quotes). */
static int command_line_sets(const char *command_line, const char *name, const char *value)
{
    if (!command_line) return 0;
    char text[LINE];
    snprintf(text, sizeof text, "%s", command_line);
    for (char *token = strtok(text, " "); token; token = strtok(NULL, " ")) {
        char *equals = strchr(token, '=');
        if (!equals) continue;
        *equals = 0;
        char *v = equals + 1;
        if (*v == '"') v++;
        size_t n = strlen(v);
        if (n > 0 && v[n - 1] == '"') v[n - 1] = 0;
        if (strcasecmp(token, name) == 0 && strcasecmp(v, value) == 0) return 1;
    }
    return 0;
}

int MsiInstallProduct(const char *package_path, const char *command_line)
{
    ROW rows[MAX_ROWS];
    int n = read_package(package_path, rows);
    if (n < 0) return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
    const char *product_code = lookup(rows, n, "ProductCode");
    if (!*product_code) { free_rows(rows, n); return ERROR_INSTALL_PACKAGE_INVALID; }
    notify(INSTALLMESSAGE_INITIALIZE, NULL);
    char line[LINE];
    if (command_line_sets(command_line, "REMOVE", "ALL")) {
        write_product(product_code, NULL);
        log_line("Removed %s (%s)", product_code, package_path);
    } else {
        snprintf(line, sizeof line, "%s\t%s\t%s\t%s\t%s\t%s", product_code, lookup(rows, n, "UpgradeCode"),
                 lookup(rows, n, "ProductVersion"), lookup(rows, n, "ProductName"), package_path,
                 command_line ? command_line : "");
        write_product(product_code, line);
        log_line("Installed %s (%s)", product_code, package_path);
    }
    notify(INSTALLMESSAGE_INFO, product_code);
    notify(INSTALLMESSAGE_TERMINATE, NULL);
    free_rows(rows, n);
    return ERROR_SUCCESS;
}

int MsiConfigureProductEx(const char *product_code, int install_level, int install_state, const char *command_line)
{
    char line[LINE];
    if (!find_product(0, product_code, 0, line)) return ERROR_UNKNOWN_PRODUCT;
    notify(INSTALLMESSAGE_INITIALIZE, NULL);
    if (install_state == INSTALLSTATE_ABSENT) {
        write_product(product_code, NULL);
        log_line("Removed %s%s", product_code, "");
    }
    notify(INSTALLMESSAGE_TERMINATE, NULL);
    return ERROR_SUCCESS;
}

int MsiQueryProductState(const char *product_code)
{
    char line[LINE];
    return find_product(0, product_code, 0, line) ? INSTALLSTATE_DEFAULT : INSTALLSTATE_UNKNOWN;
}

int MsiGetProductInfo(const char *product_code, const char *property, char *buffer, int *size)
{
    static const char *fields[] = { "ProductCode", "UpgradeCode", "VersionString", "ProductName", "LocalPackage", "InstallSource" };
    char line[LINE];
    if (!find_product(0, product_code, 0, line)) return ERROR_UNKNOWN_PRODUCT;
    char *value = strtok(line, "\t");
    for (int i = 0; i < 6; i++) {
        if (strcmp(property, fields[i]) == 0 ||
            (i == 3 && strcmp(property, "InstalledProductName") == 0)) {
            return copy_out(value ? value : "", buffer, size);
        }
        value = strtok(NULL, "\t");
    }
    return ERROR_UNKNOWN_PROPERTY;
}

int MsiEnumRelatedProducts(const char *upgrade_code, int reserved, int index, char *product_buffer)
{
    char line[LINE];
    if (!find_product(1, upgrade_code, index, line)) return ERROR_NO_MORE_ITEMS;
    char *tab = strchr(line, '\t');
    if (tab) *tab = 0;
    snprintf(product_buffer, 39, "%s", line);
    return ERROR_SUCCESS;
}

int MsiEnumProducts(int index, char *product_buffer)
{
    char path[LINE], line[LINE];
    store_path(path, sizeof path);
    FILE *f = fopen(path, "r");
    if (!f) return ERROR_NO_MORE_ITEMS;
    int found = 0;
    while (fgets(line, sizeof line, f)) {
        if (index-- == 0) {
            char *tab = strchr(line, '\t');
            if (tab) *tab = 0;
            chomp(line);
            snprintf(product_buffer, 39, "%s", line);
            found = 1;
            break;
        }
    }
    fclose(f);
    return found ? ERROR_SUCCESS : ERROR_NO_MORE_ITEMS;
}

INSTALLUI_HANDLER MsiSetExternalUI(INSTALLUI_HANDLER handler, int message_filter, void *context)
{
    INSTALLUI_HANDLER previous = ui_handler;
    ui_handler = handler;
    ui_context = context;
    return previous;
}

int MsiSetInternalUI(int level, void *window)
{
    int previous = ui_level;
    if (level != 0) ui_level = level;
    return previous;
}

int MsiEnableLog(int log_mode, const char *path, int attributes)
{
    snprintf(log_file, sizeof log_file, "%s", (log_mode != 0 && path) ? path : "");
    return ERROR_SUCCESS;
}

int MsiOpenDatabase(const char *path, void *persist, int *database)
{
    int h = new_handle(DATABASE);
    if (!h) return ERROR_OPEN_FAILED;
    int n = read_package(path, handles[h].row);
    if (n < 0) { handles[h].kind = FREE; return ERROR_OPEN_FAILED; }
    handles[h].rows = n;
    *database = h;
    return ERROR_SUCCESS;
}

int MsiGetDatabaseState(int database)
{
    return get(database, DATABASE) ? 0 : -1;
}

/* Accepts SELECT `Value` FROM `Property`, with an optional WHERE `Property` = 'Name'. */
int MsiDatabaseOpenView(int database, const char *query, int *view)
{
    if (!get(database, DATABASE)) return ERROR_INVALID_HANDLE;
    const char *select = "SELECT `Value` FROM `Property`";
    if (strncasecmp(query, select, strlen(select)) != 0) return ERROR_BAD_QUERY_SYNTAX;
    const char *rest = query + strlen(select);
    while (isspace((unsigned char)*rest)) rest++;
    char name[LINE] = "";
    if (*rest) {
        if (sscanf(rest, "WHERE `Property` = '%4000[^']'", name) != 1) return ERROR_BAD_QUERY_SYNTAX;
    }
    int h = new_handle(VIEW);
    if (!h) return ERROR_INVALID_HANDLE;
    handles[h].db = database;
    handles[h].where = *rest ? strdup(name) : NULL;
    *view = h;
    return ERROR_SUCCESS;
}

int MsiViewExecute(int view, int parameters)
{
    HANDLE *v = get(view, VIEW);
    if (!v) return ERROR_INVALID_HANDLE;
    v->next = 0;
    return ERROR_SUCCESS;
}

int MsiViewFetch(int view, int *record)
{
    HANDLE *v = get(view, VIEW);
    if (!v) return ERROR_INVALID_HANDLE;
    HANDLE *d = get(v->db, DATABASE);
    if (!d) return ERROR_INVALID_HANDLE;
    while (v->next < d->rows) {
        ROW *row = &d->row[v->next++];
        if (v->where && strcmp(v->where, row->name) != 0) continue;
        int h = new_handle(RECORD);
        if (!h) return ERROR_INVALID_HANDLE;
        handles[h].field = strdup(row->value);
        *record = h;
        return ERROR_SUCCESS;
    }
    return ERROR_NO_MORE_ITEMS;
}

int MsiViewClose(int view)
{
    return get(view, VIEW) ? ERROR_SUCCESS : ERROR_INVALID_HANDLE;
}

int MsiRecordGetFieldCount(int record)
{
    return get(record, RECORD) ? 1 : -1;
}

int MsiRecordIsNull(int record, int field)
{
    HANDLE *r = get(record, RECORD);
    return !r || field != 1 || r->field == NULL;
}

int MsiRecordDataSize(int record, int field)
{
    HANDLE *r = get(record, RECORD);
    return (r && field == 1 && r->field) ? (int)strlen(r->field) : 0;
}

int MsiRecordGetString(int record, int field, char *buffer, int *size)
{
    HANDLE *r = get(record, RECORD);
    if (!r) return ERROR_INVALID_HANDLE;
    return copy_out(field == 1 && r->field ? r->field : "", buffer, size);
}

int MsiCloseHandle(int handle)
{
    if (handle <= 0 || handle >= MAX_HANDLES || handles[handle].kind == FREE) return ERROR_INVALID_HANDLE;
    HANDLE *h = &handles[handle];
    if (h->kind == DATABASE) free_rows(h->row, h->rows);
    free(h->where);
    free(h->field);
    h->kind = FREE;
    return ERROR_SUCCESS;
}
