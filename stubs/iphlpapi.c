/*
 * Stand-in for Windows' iphlpapi.dll on Linux, built as libiphlpapi.so beside OPView.exe.
 * It holds the two functions that IpHlpApi32Wrapper calls, GetExtendedTcpTable and
 * GetExtendedUdpTable, for IPv4 and the owner-PID table classes only. The rows come from the
 * kernel's tables in /proc/net/tcp and /proc/net/udp; the owning PID is the process that holds
 * the socket's inode in /proc/<pid>/fd (0 when none can be found).
 */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define NO_ERROR                  0
#define ERROR_INVALID_PARAMETER   87
#define ERROR_INSUFFICIENT_BUFFER 122
#define AF_INET                   2
#define TCP_TABLE_OWNER_PID_ALL   5
#define UDP_TABLE_OWNER_PID       1

typedef struct { uint32_t state, local_addr, local_port, remote_addr, remote_port, pid; } tcp_row;
typedef struct { uint32_t local_addr, local_port, pid; } udp_row;

typedef struct { unsigned long inode; uint32_t pid; } owner;

/* Linux TCP states (1 established ... 11 closing, 12 new SYN received) as MIB_TCP_STATE. */
static const uint32_t tcp_state_map[] = { 0, 5, 3, 4, 6, 7, 11, 1, 8, 10, 2, 9, 4 };

/* Every socket inode that a process holds open, with its PID. */
static owner *read_owners(size_t *count)
{
    owner *list = NULL;
    size_t used = 0, size = 0;
    DIR *proc = opendir("/proc");
    struct dirent *p;

    *count = 0;
    if (!proc) return NULL;
    while ((p = readdir(proc)) != NULL) {
        char path[600], link[64];
        DIR *fds;
        struct dirent *f;
        unsigned long inode;

        if (!isdigit((unsigned char)p->d_name[0])) continue;
        snprintf(path, sizeof(path), "/proc/%s/fd", p->d_name);
        if ((fds = opendir(path)) == NULL) continue;
        while ((f = readdir(fds)) != NULL) {
            ssize_t n;
            snprintf(path, sizeof(path), "/proc/%s/fd/%s", p->d_name, f->d_name);
            n = readlink(path, link, sizeof(link) - 1);
            if (n <= 0) continue;
            link[n] = 0;
            if (sscanf(link, "socket:[%lu]", &inode) != 1) continue;
            if (used == size) {
                owner *grown = realloc(list, (size = size ? size * 2 : 256) * sizeof(owner));
                if (!grown) break;
                list = grown;
            }
            list[used].inode = inode;
            list[used].pid = (uint32_t)atoi(p->d_name);
            used++;
        }
        closedir(fds);
    }
    closedir(proc);
    *count = used;
    return list;
}

static uint32_t find_pid(const owner *list, size_t count, unsigned long inode)
{
    size_t i;
    if (inode == 0) return 0;
    for (i = 0; i < count; i++)
        if (list[i].inode == inode) return list[i].pid;
    return 0;
}

/* Port in network byte order in the low 16 bits, as in the MIB rows. */
static uint32_t net_port(unsigned int port)
{
    unsigned char b[4] = { (unsigned char)(port >> 8), (unsigned char)port, 0, 0 };
    uint32_t v;
    memcpy(&v, b, 4);
    return v;
}

/*
 * Reads /proc/net/<name> into a table of rows of row_size bytes: the entry count, then the
 * rows. Returns NO_ERROR, or ERROR_INSUFFICIENT_BUFFER with *size set to the size needed.
 */
static uint32_t read_table(const char *file, int tcp, void *table, uint32_t *size)
{
    size_t row_size = tcp ? sizeof(tcp_row) : sizeof(udp_row);
    size_t rows = 0, cap = 0, count = 0, needed;
    unsigned char *data = NULL;
    owner *owners;
    char line[512];
    FILE *fp = fopen(file, "r");

    owners = read_owners(&count);
    if (fp) {
        if (!fgets(line, sizeof(line), fp)) line[0] = 0; /* column titles */
        while (fgets(line, sizeof(line), fp)) {
            unsigned int laddr, lport, raddr, rport, st;
            unsigned long inode;
            if (sscanf(line, " %*d: %x:%x %x:%x %x %*x:%*x %*x:%*x %*x %*u %*u %lu",
                       &laddr, &lport, &raddr, &rport, &st, &inode) != 6) continue;
            if (rows == cap) {
                unsigned char *grown = realloc(data, (cap = cap ? cap * 2 : 64) * row_size);
                if (!grown) break;
                data = grown;
            }
            if (tcp) {
                tcp_row r;
                r.state = st < sizeof(tcp_state_map) / sizeof(tcp_state_map[0]) ? tcp_state_map[st] : 0;
                r.local_addr = laddr;
                r.local_port = net_port(lport);
                r.remote_addr = raddr;
                r.remote_port = net_port(rport);
                r.pid = find_pid(owners, count, inode);
                memcpy(data + rows * row_size, &r, row_size);
            } else {
                udp_row r;
                r.local_addr = laddr;
                r.local_port = net_port(lport);
                r.pid = find_pid(owners, count, inode);
                memcpy(data + rows * row_size, &r, row_size);
            }
            rows++;
        }
        fclose(fp);
    }
    free(owners);

    needed = 4 + rows * row_size;
    if (table == NULL || *size < needed) {
        *size = (uint32_t)needed;
        free(data);
        return ERROR_INSUFFICIENT_BUFFER;
    }
    {
        uint32_t n = (uint32_t)rows;
        memcpy(table, &n, 4);
        if (rows) memcpy((unsigned char *)table + 4, data, rows * row_size);
    }
    *size = (uint32_t)needed;
    free(data);
    return NO_ERROR;
}

uint32_t GetExtendedTcpTable(void *pTcpTable, uint32_t *pdwSize, int bOrder, uint32_t ulAf,
                             int TableClass, uint32_t Reserved)
{
    (void)bOrder; (void)Reserved;
    if (pdwSize == NULL || ulAf != AF_INET || TableClass != TCP_TABLE_OWNER_PID_ALL)
        return ERROR_INVALID_PARAMETER;
    return read_table("/proc/net/tcp", 1, pTcpTable, pdwSize);
}

uint32_t GetExtendedUdpTable(void *pUdpTable, uint32_t *pdwSize, int bOrder, uint32_t ulAf,
                             int TableClass, uint32_t Reserved)
{
    (void)bOrder; (void)Reserved;
    if (pdwSize == NULL || ulAf != AF_INET || TableClass != UDP_TABLE_OWNER_PID)
        return ERROR_INVALID_PARAMETER;
    return read_table("/proc/net/udp", 0, pUdpTable, pdwSize);
}
