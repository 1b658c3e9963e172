/*
 * Stand-in for the Windows Bluetooth stack (the Winsock Bluetooth sockets of ws2_32.dll and the
 * Bluetooth API of irprops.cpl) and for a Bluetooth radio, so DraraVex runs unchanged under Mono.
 * DraraVex.dll.config maps both DLLs to this library.
 *
 * The radio is a text file named by the DRARAVEX_RADIO environment variable, read again on every
 * call (format: stubs/radio.txt). Bluetooth sockets are TCP sockets on 127.0.0.1: a connect goes
 * to the loopback port of the device's service line, or of a channel bound here; a bound socket
 * gets an RFCOMM channel (1..30) standing for its loopback port, and WSASetService writes the
 * service with that port into the file under this machine's address. Errors are left in errno
 * as Winsock codes. Structures are laid out as the C# declarations marshal them on a 64-bit system.
 */
#include <arpa/inet.h>
#include <ctype.h>
#include <errno.h>
#include <netinet/in.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } guid_t;

#pragma pack(push, 1)
/* SOCKADDR_BTH: family 32, device address, service class, RFCOMM channel (-1: look it up) */
typedef struct { uint16_t family; uint64_t addr; guid_t service; int32_t port; } sockaddr_bth;
#pragma pack(pop)

/* BLUETOOTH_DEVICE_INFO */
typedef struct {
	uint32_t dwSize; uint64_t addr; uint32_t cod;
	int32_t connected, remembered, authenticated;
	uint16_t seen[8], used[8]; uint16_t name[248];
} devinfo;

/* BLUETOOTH_DEVICE_SEARCH_PARAMS */
typedef struct {
	uint32_t dwSize; int32_t authenticated, remembered, unknown, connected, inquiry;
	uint8_t timeout; void *radio;
} searchparams;

typedef struct { uint32_t size; uint8_t *data; } blob;

/* BTH_SET_SERVICE without its record; the record bytes follow at sizeof(setservice) */
typedef struct { void *version, *handle; uint32_t cod, reserved[5], length; } setservice;

/* WSAQUERYSETW */
typedef struct {
	uint32_t dwSize; uint16_t *name; guid_t *classId; void *version; void *comment;
	uint32_t nameSpace; void *provider; uint16_t *context; uint32_t nProtocols; void *protocols;
	void *query; uint32_t nCsAddrs; void *csAddrs; uint32_t outputFlags; blob *blob;
} queryset;

/* WSADATA */
typedef struct {
	uint16_t version, highVersion, maxSockets, maxUdpDg; char *vendor;
	char description[257], status[129];
} wsadata;

typedef struct { int32_t sec, usec; } timeval32;

typedef int32_t (*auth_cb)(void *param, devinfo *info);

/* Winsock and Win32 error codes */
#define WSAEACCES 10013
#define WSAEFAULT 10014
#define WSAEINVAL 10022
#define WSAENOPROTOOPT 10042
#define WSA_E_NO_MORE 10110
#define WSASERVICE_NOT_FOUND 10108
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_MORE_DATA 234
#define ERROR_NOT_FOUND 1168
#define FAIL(code) do { errno = (code); return -1; } while (0)

typedef struct { uint64_t addr; char addrText[18], cod[16], pin[64], flags[8], name[248]; } device;
typedef struct { uint64_t addr; guid_t uuid; int port; char name[248]; } service;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct { uint64_t local; int ndev, nsvc; device dev[32]; service svc[64]; } radio;
/* RFCOMM channels of this process: the loopback port each stands for, 0 when free */
static struct { int fd, port; } channel[31];
/* The passkey BluetoothSendAuthenticationResponse gave during the callback on this thread */
static __thread char answer[64];
static __thread int answered;
static struct reg { uint64_t addr; auth_cb cb; void *param; struct reg *next; } *regs;

static int wsa_error(int e)
{
	switch (e) {
	case EINTR: return 10004;
	case EBADF: return 10009;
	case EAGAIN: return 10035;
	case ENOTSOCK: return 10038;
	case EADDRINUSE: return 10048;
	case ECONNRESET: return 10054;
	case ENOTCONN: return 10057;
	case EPIPE: return 10058;
	case ETIMEDOUT: return 10060;
	case ECONNREFUSED: return 10061;
	default: return WSAEINVAL;
	}
}

static uint64_t parse_addr(const char *s)
{
	uint64_t a = 0;
	for (; *s && *s != ')'; s++)
		if (isxdigit((unsigned char)*s))
			a = a << 4 | (uint64_t)(isdigit((unsigned char)*s) ? *s - '0' : tolower((unsigned char)*s) - 'a' + 10);
	return a;
}

static int parse_guid(const char *s, guid_t *g)
{
	unsigned int d1, d2, d3, b[8];
	if (sscanf(s, "%8x-%4x-%4x-%2x%2x-%2x%2x%2x%2x%2x%2x", &d1, &d2, &d3,
		   &b[0], &b[1], &b[2], &b[3], &b[4], &b[5], &b[6], &b[7]) != 11)
		return 0;
	g->d1 = d1; g->d2 = d2; g->d3 = d3;
	for (int i = 0; i < 8; i++)
		g->d4[i] = b[i];
	return 1;
}

static void chomp(char *dst, const char *src, size_t n)
{
	snprintf(dst, n, "%s", src);
	dst[strcspn(dst, "\r\n")] = 0;
}

/* Reads the radio file into `radio`; no file gives an empty radio. Call with the lock held. */
static void load(void)
{
	const char *path = getenv("DRARAVEX_RADIO");
	FILE *f = path ? fopen(path, "r") : NULL;
	char line[512], addr[18], uuid[40];
	int n;
	memset(&radio, 0, sizeof radio);
	if (!f)
		return;
	while (fgets(line, sizeof line, f)) {
		device *d = &radio.dev[radio.ndev];
		service *s = &radio.svc[radio.nsvc];
		if (sscanf(line, "local %17s", addr) == 1)
			radio.local = parse_addr(addr);
		else if (radio.ndev < 32 && sscanf(line, "device %17s %15s %63s %7s %n", d->addrText,
						   d->cod, d->pin, d->flags, &n) == 4) {
			d->addr = parse_addr(d->addrText);
			chomp(d->name, line + n, sizeof d->name);
			radio.ndev++;
		} else if (radio.nsvc < 64 && sscanf(line, "service %17s %39s %d %n", addr, uuid,
						     &s->port, &n) == 3 && parse_guid(uuid, &s->uuid)) {
			s->addr = parse_addr(addr);
			chomp(s->name, line + n, sizeof s->name);
			radio.nsvc++;
		}
	}
	fclose(f);
}

static int has(const device *d, char flag)
{
	return strchr(d->flags, flag) != NULL;
}

/* The device with this address; this machine's own address is a device that needs no pairing. */
static device *find_device(uint64_t addr)
{
	static device self;
	for (int i = 0; i < radio.ndev; i++)
		if (radio.dev[i].addr == addr)
			return &radio.dev[i];
	if (!addr || addr != radio.local)
		return NULL;
	memset(&self, 0, sizeof self);
	self.addr = addr;
	strcpy(self.flags, "A");
	gethostname(self.name, sizeof self.name - 1);
	return &self;
}

static service *find_service(uint64_t addr, const guid_t *uuid, int index)
{
	for (int i = 0; i < radio.nsvc; i++)
		if (radio.svc[i].addr == addr && (uuid ? !memcmp(uuid, &radio.svc[i].uuid, sizeof *uuid) : !index--))
			return &radio.svc[i];
	return NULL;
}

/* Writes the device's new flags into the radio file, keeping every other line. */
static void save_flags(const device *d, const char *flags)
{
	const char *path = getenv("DRARAVEX_RADIO");
	FILE *f = fopen(path, "r");
	char *text = NULL, *line, *next;
	size_t size = 0;
	if (!f)
		return;
	getdelim(&text, &size, 0, f);
	fclose(f);
	f = fopen(path, "w");
	for (line = text; line && *line; line = next) {
		char addr[18];
		next = strchr(line, '\n');
		next = next ? next + 1 : line + strlen(line);
		if (sscanf(line, "device %17s", addr) == 1 && parse_addr(addr) == d->addr)
			fprintf(f, "device %s %s %s %s %s\n", d->addrText, d->cod, d->pin, flags, d->name);
		else
			fwrite(line, 1, next - line, f);
	}
	fclose(f);
	free(text);
}

static void fill_info(devinfo *info, const device *d)
{
	memset((char *)info + sizeof info->dwSize, 0, sizeof *info - sizeof info->dwSize);
	info->addr = d->addr;
	info->cod = strtoul(d->cod, NULL, 16);
	info->connected = has(d, 'C');
	info->remembered = has(d, 'R');
	info->authenticated = has(d, 'A');
	for (int i = 0; d->name[i] && i < 247; i++)
		info->name[i] = (unsigned char)d->name[i];
}

static void fill_bth(sockaddr_bth *a, uint64_t addr, int port)
{
	memset(a, 0, sizeof *a);
	a->family = 32;
	a->addr = addr;
	a->port = port;
}

static void loopback(struct sockaddr_in *in, int port)
{
	memset(in, 0, sizeof *in);
	in->sin_family = AF_INET;
	in->sin_port = htons(port);
	in->sin_addr.s_addr = htonl(INADDR_LOOPBACK);
}

/* Bluetooth API */

typedef struct { int n, i; device dev[32]; } finder;

void *BluetoothFindFirstDevice(searchparams *p, devinfo *info)
{
	finder *f = calloc(1, sizeof *f);
	pthread_mutex_lock(&lock);
	load();
	for (int i = 0; i < radio.ndev; i++) {
		device *d = &radio.dev[i];
		int known = has(d, 'R') || has(d, 'A');
		if ((known || p->inquiry) &&
		    ((p->authenticated && has(d, 'A')) || (p->remembered && has(d, 'R')) ||
		     (p->unknown && !known) || (p->connected && has(d, 'C'))))
			f->dev[f->n++] = *d;
	}
	pthread_mutex_unlock(&lock);
	if (!f->n) {
		free(f);
		errno = ERROR_NO_MORE_ITEMS;
		return NULL;
	}
	fill_info(info, &f->dev[f->i++]);
	return f;
}

int32_t BluetoothFindNextDevice(finder *f, devinfo *info)
{
	if (f->i >= f->n) {
		errno = ERROR_NO_MORE_ITEMS;
		return 0;
	}
	fill_info(info, &f->dev[f->i++]);
	return 1;
}

int32_t BluetoothFindDeviceClose(finder *f)
{
	free(f);
	return 1;
}

uint32_t BluetoothGetDeviceInfo(void *radioHandle, devinfo *info)
{
	device *d;
	pthread_mutex_lock(&lock);
	load();
	d = find_device(info->addr);
	if (d)
		fill_info(info, d);
	pthread_mutex_unlock(&lock);
	return d ? 0 : ERROR_NOT_FOUND;
}

/* Forgets the pairing: the device is no longer remembered nor authenticated. */
uint32_t BluetoothRemoveDevice(uint64_t *addr)
{
	device *d;
	char flags[8] = "";
	pthread_mutex_lock(&lock);
	load();
	d = find_device(*addr);
	if (d && (has(d, 'R') || has(d, 'A'))) {
		if (has(d, 'C'))
			strcpy(flags, "C");
		save_flags(d, *flags ? flags : "-");
	} else
		d = NULL;
	pthread_mutex_unlock(&lock);
	return d ? 0 : ERROR_NOT_FOUND;
}

uint32_t BluetoothEnumerateInstalledServices(void *radioHandle, devinfo *info, uint32_t *count, guid_t *out)
{
	uint32_t n = 0, ret = 0;
	service *s;
	pthread_mutex_lock(&lock);
	load();
	while (find_service(info->addr, NULL, n))
		n++;
	if (!out || *count < n)
		ret = n ? ERROR_MORE_DATA : 0;
	else
		for (uint32_t i = 0; (s = find_service(info->addr, NULL, i)); i++)
			out[i] = s->uuid;
	*count = n;
	pthread_mutex_unlock(&lock);
	return ret;
}

uint32_t BluetoothRegisterForAuthentication(devinfo *info, void **handle, auth_cb cb, void *param)
{
	struct reg *r = calloc(1, sizeof *r);
	r->addr = info ? info->addr : 0;
	r->cb = cb;
	r->param = param;
	pthread_mutex_lock(&lock);
	r->next = regs;
	regs = r;
	pthread_mutex_unlock(&lock);
	*handle = r;
	return 0;
}

int32_t BluetoothUnregisterAuthentication(struct reg *r)
{
	struct reg **p;
	pthread_mutex_lock(&lock);
	for (p = &regs; *p && *p != r; p = &(*p)->next)
		;
	if (*p)
		*p = r->next;
	pthread_mutex_unlock(&lock);
	free(r);
	return 1;
}

uint32_t BluetoothSendAuthenticationResponse(void *radioHandle, devinfo *info, const uint16_t *passkey)
{
	int i;
	for (i = 0; passkey && passkey[i] && i < 63; i++)
		answer[i] = (char)passkey[i];
	answer[i] = 0;
	answered = 1;
	return 0;
}

/* Winsock */

int32_t WSAStartup(int16_t version, wsadata *data)
{
	memset(data, 0, sizeof *data);
	data->version = version;
	data->highVersion = 0x0202;
	return 0;
}

int32_t WSACleanup(void)
{
	return 0;
}

intptr_t ws_socket(int32_t af, int32_t type, int32_t protocol)
{
	int fd = socket(AF_INET, SOCK_STREAM, 0);
	if (fd < 0)
		FAIL(wsa_error(errno));
	return fd;
}

/*
 * Connects to the loopback port of the device's service, or of the channel when one (not -1) of
 * this machine is given. A device that is not authenticated first asks the registered
 * authentication callback for the passkey, which has to match its PIN.
 */
int32_t ws_connect(intptr_t s, const sockaddr_bth *a, int32_t len)
{
	struct sockaddr_in in;
	struct reg *r;
	device d, *pd;
	service *sv;
	int port = 0, chan = a->port > 0 && a->port < 31 ? a->port : 0;
	pthread_mutex_lock(&lock);
	load();
	pd = find_device(a->addr);
	sv = find_service(a->addr, &a->service, 0);
	for (r = regs; r && r->addr && r->addr != a->addr; r = r->next)
		;
	if (pd && chan && a->addr == radio.local)
		port = channel[chan].port;
	else if (pd && sv && !chan)
		port = sv->port;
	if (port)
		d = *pd;
	pthread_mutex_unlock(&lock);
	if (!port)
		FAIL(WSASERVICE_NOT_FOUND);
	if (!has(&d, 'A')) {
		devinfo info;
		info.dwSize = sizeof info;
		fill_info(&info, &d);
		answered = 0;
		if (r)
			r->cb(r->param, &info);
		if (!answered || strcmp(answer, d.pin) || !strcmp(d.pin, "-"))
			FAIL(WSAEACCES);
		pthread_mutex_lock(&lock);
		save_flags(&d, has(&d, 'C') ? "RAC" : "RA");
		pthread_mutex_unlock(&lock);
	}
	loopback(&in, port);
	while (connect(s, (struct sockaddr *)&in, sizeof in))
		if (errno != EINTR)
			FAIL(wsa_error(errno));
	return 0;
}

/* Binds to a free loopback port and gives the socket the first free RFCOMM channel. */
int32_t ws_bind(intptr_t s, const sockaddr_bth *a, int32_t len)
{
	struct sockaddr_in in;
	socklen_t inlen = sizeof in;
	int c;
	loopback(&in, 0);
	if (bind(s, (struct sockaddr *)&in, sizeof in) || getsockname(s, (struct sockaddr *)&in, &inlen))
		FAIL(wsa_error(errno));
	pthread_mutex_lock(&lock);
	for (c = 1; c < 31 && channel[c].port; c++)
		;
	if (c < 31) {
		channel[c].fd = s;
		channel[c].port = ntohs(in.sin_port);
	}
	pthread_mutex_unlock(&lock);
	if (c == 31)
		FAIL(10048);
	return 0;
}

int32_t ws_getsockname(intptr_t s, sockaddr_bth *a, int32_t *len)
{
	int c;
	pthread_mutex_lock(&lock);
	load();
	for (c = 1; c < 31 && !(channel[c].port && channel[c].fd == s); c++)
		;
	fill_bth(a, radio.local, c < 31 ? c : 0);
	pthread_mutex_unlock(&lock);
	*len = sizeof *a;
	return 0;
}

int32_t ws_listen(intptr_t s, int32_t backlog)
{
	if (listen(s, backlog > SOMAXCONN ? SOMAXCONN : backlog))
		FAIL(wsa_error(errno));
	return 0;
}

intptr_t ws_accept(intptr_t s, sockaddr_bth *a, int32_t *len)
{
	int fd;
	while ((fd = accept(s, NULL, NULL)) < 0 && errno == EINTR)
		;
	if (fd < 0)
		FAIL(wsa_error(errno));
	if (a) {
		fill_bth(a, 0, 0);
		*len = sizeof *a;
	}
	return fd;
}

int32_t ws_send(intptr_t s, const void *buf, int32_t len, int32_t flags)
{
	ssize_t n;
	while ((n = send(s, buf, len, flags | MSG_NOSIGNAL)) < 0 && errno == EINTR)
		;
	if (n < 0)
		FAIL(wsa_error(errno));
	return n;
}

int32_t ws_recv(intptr_t s, void *buf, int32_t len, int32_t flags)
{
	ssize_t n;
	while ((n = recv(s, buf, len, flags)) < 0 && errno == EINTR)
		;
	if (n < 0)
		FAIL(wsa_error(errno));
	return n;
}

static long long now_ms(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec * 1000LL + t.tv_nsec / 1000000;
}

/* fd_set arrays: element 0 holds the count, the sockets follow; only the ready ones are kept. */
int32_t ws_select(int32_t nfds, intptr_t *rd, intptr_t *wr, intptr_t *ex, const timeval32 *tv)
{
	intptr_t *sets[3] = { rd, wr, ex };
	short events[3] = { POLLIN | POLLHUP | POLLERR, POLLOUT | POLLHUP | POLLERR, POLLPRI };
	struct pollfd p[192];
	int n = 0, total = 0, k, i, ms = tv ? tv->sec * 1000 + tv->usec / 1000 : -1;
	long long end = now_ms() + ms;
	for (k = 0; k < 3; k++)
		for (i = 1; sets[k] && i <= sets[k][0] && n < 192; i++, n++) {
			p[n].fd = sets[k][i];
			p[n].events = events[k];
		}
	/* Mono's signals interrupt the wait, which Winsock's select never reports: wait again for
	 * what is left of the timeout. */
	while (poll(p, n, ms) < 0) {
		if (errno != EINTR)
			FAIL(wsa_error(errno));
		if (ms > 0 && (ms = end - now_ms()) < 0)
			ms = 0;
	}
	for (n = 0, k = 0; k < 3; k++) {
		int ready = 0;
		for (i = 1; sets[k] && i <= sets[k][0]; i++, n++)
			if (p[n].revents & events[k])
				sets[k][1 + ready++] = p[n].fd;
		if (sets[k])
			sets[k][0] = ready;
		total += ready;
	}
	return total;
}

int32_t ws_shutdown(intptr_t s, int32_t how)
{
	if (shutdown(s, how))
		FAIL(wsa_error(errno));
	return 0;
}

int32_t closesocket(intptr_t s)
{
	pthread_mutex_lock(&lock);
	for (int c = 1; c < 31; c++)
		if (channel[c].port && channel[c].fd == s)
			channel[c].port = 0;
	pthread_mutex_unlock(&lock);
	if (close(s))
		FAIL(wsa_error(errno));
	return 0;
}

/* Socket-level options (level 0xffff): receive buffer (0x1002) and send timeout in ms (0x1005). */
int32_t ws_setsockopt(intptr_t s, int32_t level, int32_t name, const int32_t *value, int32_t len)
{
	struct timeval tv = { *value / 1000, *value % 1000 * 1000 };
	int r;
	if (level != 0xffff || (name != 0x1002 && name != 0x1005))
		FAIL(WSAENOPROTOOPT);
	if (name == 0x1002)
		r = setsockopt(s, SOL_SOCKET, SO_RCVBUF, value, sizeof *value);
	else
		r = setsockopt(s, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof tv);
	if (r)
		FAIL(wsa_error(errno));
	return 0;
}

int32_t ws_getsockopt(intptr_t s, int32_t level, int32_t name, int32_t *value, int32_t *len)
{
	struct timeval tv;
	socklen_t n = sizeof tv;
	int r;
	if (level != 0xffff || (name != 0x1002 && name != 0x1005))
		FAIL(WSAENOPROTOOPT);
	if (name == 0x1002) {
		n = sizeof *value;
		r = getsockopt(s, SOL_SOCKET, SO_RCVBUF, value, &n);
	} else {
		r = getsockopt(s, SOL_SOCKET, SO_SNDTIMEO, &tv, &n);
		*value = tv.tv_sec * 1000 + tv.tv_usec / 1000;
	}
	if (r)
		FAIL(wsa_error(errno));
	*len = sizeof *value;
	return 0;
}

/* Writes "(00:11:22:33:44:55)". */
int32_t WSAAddressToString(const sockaddr_bth *a, int32_t len, void *protocol, uint16_t *out, int32_t *outlen)
{
	char text[20];
	snprintf(text, sizeof text, "(%02X:%02X:%02X:%02X:%02X:%02X)",
		 (int)(a->addr >> 40 & 0xff), (int)(a->addr >> 32 & 0xff), (int)(a->addr >> 24 & 0xff),
		 (int)(a->addr >> 16 & 0xff), (int)(a->addr >> 8 & 0xff), (int)(a->addr & 0xff));
	if (*outlen < (int32_t)sizeof text) {
		*outlen = sizeof text;
		FAIL(WSAEFAULT);
	}
	for (int i = 0; i < (int)sizeof text; i++)
		out[i] = (unsigned char)text[i];
	*outlen = sizeof text;
	return 0;
}

typedef struct { uint64_t addr; int next; } lookup;

/* Starts listing the services of the device named by the context, "(00:11:22:33:44:55)". */
int32_t WSALookupServiceBegin(const queryset *q, int32_t flags, lookup **handle)
{
	char context[32] = "";
	for (int i = 0; q->context && q->context[i] && i < 31; i++)
		context[i] = (char)q->context[i];
	*handle = calloc(1, sizeof **handle);
	(*handle)->addr = parse_addr(context);
	return 0;
}

/* The next service: its name, class UUID and an SDP record holding both. */
int32_t WSALookupServiceNext(lookup *h, int32_t flags, int32_t *len, queryset *out)
{
	service s, *ps;
	uint8_t record[300], *p;
	size_t name, reclen, need;
	pthread_mutex_lock(&lock);
	load();
	ps = find_service(h->addr, NULL, h->next);
	if (ps)
		s = *ps;
	pthread_mutex_unlock(&lock);
	if (!ps)
		FAIL(WSA_E_NO_MORE);
	name = strlen(s.name);
	/* ServiceClassIDList: one 128-bit UUID, big-endian; ServiceName: the name */
	p = record;
	*p++ = 0x35; *p++ = 0;
	*p++ = 0x09; *p++ = 0x00; *p++ = 0x01; *p++ = 0x35; *p++ = 17; *p++ = 0x1c;
	*p++ = s.uuid.d1 >> 24; *p++ = s.uuid.d1 >> 16; *p++ = s.uuid.d1 >> 8; *p++ = s.uuid.d1;
	*p++ = s.uuid.d2 >> 8; *p++ = s.uuid.d2; *p++ = s.uuid.d3 >> 8; *p++ = s.uuid.d3;
	memcpy(p, s.uuid.d4, 8); p += 8;
	if (name > 200)
		name = 200;
	*p++ = 0x09; *p++ = 0x01; *p++ = 0x00; *p++ = 0x25; *p++ = name;
	memcpy(p, s.name, name); p += name;
	reclen = p - record;
	record[1] = reclen - 2;
	need = sizeof *out + sizeof(guid_t) + sizeof(blob) + reclen + 1 + 2 * (name + 1);
	if ((size_t)*len < need) {
		*len = need;
		FAIL(WSAEFAULT);
	}
	memset(out, 0, need);
	out->dwSize = sizeof *out;
	out->nameSpace = 16;
	out->classId = (guid_t *)(out + 1);
	*out->classId = s.uuid;
	out->blob = (blob *)(out->classId + 1);
	out->blob->size = reclen;
	out->blob->data = (uint8_t *)(out->blob + 1);
	memcpy(out->blob->data, record, reclen);
	out->name = (uint16_t *)(out->blob->data + reclen + (reclen & 1));
	for (size_t i = 0; i < name; i++)
		out->name[i] = (unsigned char)s.name[i];
	h->next++;
	return 0;
}

/* Ends a lookup and frees its handle. */
int32_t WSALookupServiceEnd(lookup *h)
{
	free(h);
	return 0;
}

/* Length of the SDP data element at p, header included; *head gets the header length. */
static size_t element(const uint8_t *p, size_t *head)
{
	int type = p[0] >> 3, size = p[0] & 7;
	*head = 1;
	if (type == 0)
		return 1;
	if (size < 5)
		return 1 + (1u << size);
	*head = 1 + (1u << (size - 5));
	if (size == 5)
		return *head + p[1];
	if (size == 6)
		return *head + (p[1] << 8 | p[2]);
	return *head + ((uint32_t)p[1] << 24 | p[2] << 16 | p[3] << 8 | p[4]);
}

/*
 * Registers a service: reads the service class UUID, the RFCOMM channel and the name from the
 * SDP record and appends the service, on the channel's loopback port, under this machine's
 * address in the radio file. A record without a class or channel is taken and not written, as
 * nothing could find it by class. A blob too short for the header and the record it names is
 * refused.
 */
int32_t WSASetService(const queryset *q, int32_t op, int32_t flags)
{
	const setservice *set = (const setservice *)q->blob->data;
	const uint8_t *rec = (const uint8_t *)(set + 1), *p, *end, *v;
	guid_t uuid = { 0, 0, 0x1000, { 0x80, 0, 0, 0x80, 0x5f, 0x9b, 0x34, 0xfb } };
	int haveUuid = 0, chan = 0, port = 0;
	char name[201] = "service", addr[24];
	const char *path = getenv("DRARAVEX_RADIO");
	FILE *f;
	size_t head, len;
	if (op != 0 || set->length < 2 || q->blob->size < sizeof *set + set->length)
		FAIL(WSAEINVAL);
	element(rec, &head);
	end = rec + set->length;
	for (p = rec + head; p + 3 < end && p[0] == 0x09; p += len) {
		int id = p[1] << 8 | p[2];
		p += 3;
		len = element(p, &head);
		/* walk the leaves of the attribute's value, going into sequences */
		for (v = p; v < p + len; v += (v[0] >> 3) == 6 ? head : element(v, &head)) {
			element(v, &head);
			if (id == 1 && !haveUuid && v[0] == 0x19) {
				uuid.d1 = v[1] << 8 | v[2];
				haveUuid = 1;
			} else if (id == 1 && !haveUuid && v[0] == 0x1c) {
				uuid.d1 = (uint32_t)v[1] << 24 | v[2] << 16 | v[3] << 8 | v[4];
				uuid.d2 = v[5] << 8 | v[6];
				uuid.d3 = v[7] << 8 | v[8];
				memcpy(uuid.d4, v + 9, 8);
				haveUuid = 1;
			} else if (id == 4 && v[0] == 0x19 && v[1] == 0 && v[2] == 3 && v[3] == 0x08)
				chan = v[4];
			else if (id == 0x100 && v[0] == 0x25)
				snprintf(name, sizeof name, "%.*s", v[1], (const char *)v + 2);
		}
	}
	pthread_mutex_lock(&lock);
	load();
	if (chan > 0 && chan < 31)
		port = channel[chan].port;
	snprintf(addr, sizeof addr, "%012llX", (unsigned long long)radio.local);
	f = haveUuid && port && path ? fopen(path, "a") : NULL;
	if (f) {
		fprintf(f, "service %.2s:%.2s:%.2s:%.2s:%.2s:%.2s %08X-%04X-%04X-%02X%02X-%02X%02X%02X%02X%02X%02X %d %s\n",
			addr, addr + 2, addr + 4, addr + 6, addr + 8, addr + 10, uuid.d1, uuid.d2, uuid.d3,
			uuid.d4[0], uuid.d4[1], uuid.d4[2], uuid.d4[3], uuid.d4[4], uuid.d4[5], uuid.d4[6],
			uuid.d4[7], port, name);
		fclose(f);
	}
	pthread_mutex_unlock(&lock);
	if (haveUuid && port && !f)
		FAIL(WSAEINVAL);
	return 0;
}
