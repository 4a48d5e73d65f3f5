/* Stands in for the suit hub's USB library (telridex_usb_interface): one hub on one port, its state kept in a file. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/stat.h>
#include <pthread.h>

/* Layouts as HubConfiguration.cs declares them (sequential, natural alignment, Ansi strings). */
typedef struct { uint32_t error, firmware, bootloader, h1, h2, h3, h4, usb_api_version, wifi_api_version, bt_api_version;
                 uint8_t hub_serial_number[13]; } UUIDData;
typedef struct { int32_t comsCount; char suits[10][100]; } ComData;
typedef struct { uint8_t rf_channel, security_mode, rssi_val, network_type; char ssid[34]; char bssid[6]; uint8_t reserved[2]; } USB_scan_info_t;
typedef struct { uint8_t num_networks_found; USB_scan_info_t scan_info[11]; } WiFi_scan_t;
typedef struct { uint32_t error, hub_unity_addr, dhcp_mode, channel_no, security_type, server_ip, server_port, device_ip, gateway;
                 char ssid[32]; char psk[32]; uint32_t rsi_band; } LPRData;
typedef struct { uint32_t error, successes, failures; } UpgradeStatus;

/* Error codes: 1 no hub on that port, 3 firmware file unreadable, 4 not a firmware image (under 12 bytes). */
enum { NO_HUB = 1, BAD_FILE = 3, BAD_IMAGE = 4 };

#define MAX_KEYS 64
static struct { char key[32]; char value[256]; } state[MAX_KEYS];
static int count;
/* Calls come from the studio's job threads; one at a time touches the hub (an upgrade lets go between blocks). */
static pthread_mutex_t gate = PTHREAD_MUTEX_INITIALIZER;

static const char *defaults =
    "plugged=1\nport=/dev/ttyACM0\nuuid=1A2B3C4D-5E6F7081-92A3B4C5-D6E7F809\nserial=000000000000\nkey=\n"
    "firmware=65792\nbootloader=65538\nsensor_firmware=0\nsensors=19\nusb_api=1\nwifi_api=1\nbt_api=0\n"
    "suitname=HUB\nssid=\npsk=\nchannel=0\nserver_ip=127.0.0.1\nserver_port=14041\ndevice_ip=127.0.0.1\ngateway=127.0.0.1\n"
    "dhcp=1\nsecurity=2\nband=0\nupgrade_progress=0\n"
    "network=StudioNet,6,2,40\nnetwork=StudioNet,36,2,55\nnetwork=Guests,11,0,70\n";

static void path(char *out, size_t size)
{
    const char *p = getenv("TELRIDEX_HUB_STATE");
    if (p && *p) { snprintf(out, size, "%s", p); return; }
    const char *data = getenv("STUDIO_DATA_PATH");
    char dir[512];
    if (data && *data) snprintf(dir, sizeof dir, "%s", data);
    else {
        snprintf(dir, sizeof dir, "%s/.config", getenv("HOME") ? getenv("HOME") : ".");
        mkdir(dir, 0755);
        strncat(dir, "/studio", sizeof dir - strlen(dir) - 1);
    }
    mkdir(dir, 0755);
    snprintf(out, size, "%s/telridex_hub.state", dir);
}

static void parse_line(char *line)
{
    char *eq = strchr(line, '=');
    if (!eq || count == MAX_KEYS) return;
    *eq = 0;
    line[strcspn(line, "\r\n")] = 0;
    eq[1 + strcspn(eq + 1, "\r\n")] = 0;
    snprintf(state[count].key, sizeof state[count].key, "%s", line);
    snprintf(state[count].value, sizeof state[count].value, "%s", eq + 1);
    count++;
}

static void save(void)
{
    char p[600], tmp[610];
    path(p, sizeof p);
    snprintf(tmp, sizeof tmp, "%s.tmp", p);
    FILE *f = fopen(tmp, "w");
    if (!f) return;
    for (int i = 0; i < count; i++) fprintf(f, "%s=%s\n", state[i].key, state[i].value);
    fclose(f);
    rename(tmp, p);
}

/* Reads the state file, writing the defaults first if there is none. */
static void load(void)
{
    char p[600], line[300];
    path(p, sizeof p);
    count = 0;
    FILE *f = fopen(p, "r");
    if (f) {
        while (fgets(line, sizeof line, f)) parse_line(line);
        fclose(f);
        return;
    }
    char *copy = strdup(defaults), *save_ptr = NULL;
    for (char *l = strtok_r(copy, "\n", &save_ptr); l; l = strtok_r(NULL, "\n", &save_ptr)) parse_line(l);
    free(copy);
    save();
}

static const char *get(const char *key)
{
    for (int i = 0; i < count; i++) if (!strcmp(state[i].key, key)) return state[i].value;
    return "";
}

static uint32_t num(const char *key) { return (uint32_t)strtoul(get(key), NULL, 0); }

static void set(const char *key, const char *value)
{
    for (int i = 0; i < count; i++)
        if (!strcmp(state[i].key, key)) { snprintf(state[i].value, sizeof state[i].value, "%s", value); return; }
    if (count == MAX_KEYS) return;
    snprintf(state[count].key, sizeof state[count].key, "%s", key);
    snprintf(state[count].value, sizeof state[count].value, "%s", value);
    count++;
}

static void set_num(const char *key, uint32_t value)
{
    char text[16];
    snprintf(text, sizeof text, "%u", value);
    set(key, text);
}

static int present(void)
{
    const char *absent = getenv("TELRIDEX_HUB_ABSENT");
    if (absent && *absent && strcmp(absent, "0")) return 0;
    return num("plugged") != 0;
}

/* Loads the state and tells whether the hub sits on that port. */
static int hub_on(const char *comname)
{
    load();
    return present() && comname && !strcmp(comname, get("port"));
}

/* "a.b.c.d" to the packed form HubConfiguration.ParseAddress reads (first octet in the low byte). */
static uint32_t pack_address(const char *text)
{
    unsigned a = 0, b = 0, c = 0, d = 0;
    sscanf(text, "%u.%u.%u.%u", &a, &b, &c, &d);
    return (a & 255) | (b & 255) << 8 | (c & 255) << 16 | (uint32_t)(d & 255) << 24;
}

static void do_GetSuitComs(ComData *coms)
{
    load();
    memset(coms, 0, sizeof *coms);
    if (!present()) return;
    coms->comsCount = 1;
    snprintf(coms->suits[0], sizeof coms->suits[0], "%s", get("port"));
}

static int do_readNetworkConfiguration(const char *comname, LPRData *data)
{
    memset(data, 0, sizeof *data);
    if (!hub_on(comname)) { data->error = NO_HUB; return -1; }
    const char *name = get("suitname");
    for (int i = 0; i < 4 && name[i]; i++) data->hub_unity_addr |= (uint32_t)(uint8_t)name[i] << (8 * i);
    data->dhcp_mode = num("dhcp");
    data->channel_no = num("channel");
    data->security_type = num("security");
    data->server_ip = pack_address(get("server_ip"));
    data->server_port = num("server_port");
    data->device_ip = pack_address(get("device_ip"));
    data->gateway = pack_address(get("gateway"));
    snprintf(data->ssid, sizeof data->ssid, "%s", get("ssid"));
    snprintf(data->psk, sizeof data->psk, "%s", get("psk"));
    data->rsi_band = num("band");
    return 0;
}

static int do_writeNetworkConfiguration(const char *comname, const char *ssid, const char *psk, const char *suitname,
    uint32_t channel_no, const char *server_ip, const char *device_ip, const char *gateway,
    uint32_t port, uint32_t dhcp_mode, uint32_t security_type, uint32_t rsi_band)
{
    if (!hub_on(comname)) return -1;
    /* The hub holds 31 characters of SSID and key, and four of its name. */
    if (strlen(ssid) > 31 || strlen(psk) > 31 || strlen(suitname) > 4 || port > 65535 || rsi_band > 2 || dhcp_mode > 1) return -2;
    set("ssid", ssid);
    set("psk", psk);
    set("suitname", suitname);
    set_num("channel", channel_no);
    set("server_ip", server_ip);
    set("device_ip", device_ip);
    set("gateway", gateway);
    set_num("server_port", port);
    set_num("dhcp", dhcp_mode);
    set_num("security", security_type);
    set_num("band", rsi_band);
    save();
    return 0;
}

static void do_GetUUID(const char *comname, UUIDData *uuid)
{
    memset(uuid, 0, sizeof *uuid);
    if (!hub_on(comname)) { uuid->error = NO_HUB; return; }
    uuid->firmware = num("firmware");
    uuid->bootloader = num("bootloader");
    sscanf(get("uuid"), "%x-%x-%x-%x", &uuid->h1, &uuid->h2, &uuid->h3, &uuid->h4);
    uuid->usb_api_version = num("usb_api");
    uuid->wifi_api_version = num("wifi_api");
    uuid->bt_api_version = num("bt_api");
    strncpy((char *)uuid->hub_serial_number, get("serial"), 12);
}

static int do_writeHUBSerialNumber(const char *comname, const char *key, const char *serial_num)
{
    if (!hub_on(comname)) return -1;
    if (strcmp(key, get("key"))) return -2;
    if (strlen(serial_num) != 12) return -3;
    set("serial", serial_num);
    save();
    return 0;
}

static int do_scanAvailableNetworks(const char *comname, uint8_t wifi_band, uint8_t channel, WiFi_scan_t *scan)
{
    memset(scan, 0, sizeof *scan);
    if (!hub_on(comname)) return -1;
    for (int i = 0; i < count && scan->num_networks_found < 11; i++) {
        if (strcmp(state[i].key, "network")) continue;
        char ssid[34] = "";
        unsigned ch = 0, security = 0, rssi = 0;
        if (sscanf(state[i].value, "%33[^,],%u,%u,%u", ssid, &ch, &security, &rssi) < 2) continue;
        /* Channels above 11 are 5 GHz; band 2 is both; channel 0 is any. */
        if (wifi_band != 2 && (ch > 11) != (wifi_band == 1)) continue;
        if (channel && ch != channel) continue;
        USB_scan_info_t *info = &scan->scan_info[scan->num_networks_found++];
        info->rf_channel = (uint8_t)ch;
        info->security_mode = (uint8_t)security;
        info->rssi_val = (uint8_t)rssi;
        snprintf(info->ssid, sizeof info->ssid, "%s", ssid);
        for (int b = 0; b < 5; b++) info->bssid[b] = (char)('A' + (ch + b * 7 + i) % 26);
    }
    return 0;
}

#define LOCKED(call) pthread_mutex_lock(&gate); call; pthread_mutex_unlock(&gate)

void GetSuitComs(ComData *coms) { LOCKED(do_GetSuitComs(coms)); }
void GetUUID(const char *comname, UUIDData *uuid) { LOCKED(do_GetUUID(comname, uuid)); }
int readNetworkConfiguration(const char *comname, LPRData *data) { int r; LOCKED(r = do_readNetworkConfiguration(comname, data)); return r; }
int writeHUBSerialNumber(const char *comname, const char *key, const char *serial_num)
{ int r; LOCKED(r = do_writeHUBSerialNumber(comname, key, serial_num)); return r; }
int scanAvailableNetworks(const char *comname, uint8_t wifi_band, uint8_t channel, WiFi_scan_t *scan)
{ int r; LOCKED(r = do_scanAvailableNetworks(comname, wifi_band, channel, scan)); return r; }
int writeNetworkConfiguration(const char *comname, const char *ssid, const char *psk, const char *suitname,
    uint32_t channel_no, const char *server_ip, const char *device_ip, const char *gateway,
    uint32_t port, uint32_t dhcp_mode, uint32_t security_type, uint32_t rsi_band)
{
    int r;
    LOCKED(r = do_writeNetworkConfiguration(comname, ssid, psk, suitname, channel_no, server_ip, device_ip, gateway,
                                            port, dhcp_mode, security_type, rsi_band));
    return r;
}

/* Sends the file in 256-byte blocks, noting progress in the state file, then installs its version
   (the 32-bit value at byte 8, as HubConfiguration.GetFirmwareVersion reads it) under the key named. */
static void do_upgrade(const char *comname, const char *filepath, UpgradeStatus *status, int sensors)
{
    memset(status, 0, sizeof *status);
    if (!hub_on(comname)) { status->error = NO_HUB; return; }
    FILE *f = fopen(filepath, "rb");
    if (!f) { status->error = BAD_FILE; return; }
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    uint32_t version = 0;
    fseek(f, 8, SEEK_SET);
    if (size < 12 || fread(&version, 4, 1, f) != 1) { fclose(f); status->error = BAD_IMAGE; return; }
    fseek(f, 0, SEEK_SET);
    long blocks = (size + 255) / 256, done = 0;
    char block[256];
    while (fread(block, 1, sizeof block, f) > 0) {
        pthread_mutex_unlock(&gate);
        usleep(2000);
        pthread_mutex_lock(&gate);
        load();
        done++;
        if (!sensors) status->successes++;
        set_num("upgrade_progress", (uint32_t)(done * 100 / blocks));
        save();
    }
    fclose(f);
    const char *ext = strrchr(filepath, '.');
    if (sensors) {
        status->successes = num("sensors");
        set_num("sensor_firmware", version);
    }
    else set_num(ext && !strcmp(ext, ".sbh") ? "bootloader" : "firmware", version);
    save();
}

void UpgradeHub(const char *comname, const char *filepath, UpgradeStatus *status) { LOCKED(do_upgrade(comname, filepath, status, 0)); }

void UpgradeSensors(const char *comname, const char *filepath, UpgradeStatus *status) { LOCKED(do_upgrade(comname, filepath, status, 1)); }
