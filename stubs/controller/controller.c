/*
 * Stand-in for the governor controller that LL2 talks to over TCP (the device itself is not
 * here). It listens on 127.0.0.1 at the port given on its command line (0 picks a free one; the
 * port is printed on the first line of output) and answers the hex-framed messages of
 * Module1.Link.cs, described in the README: status of programs A and B with their address
 * blocks, read and write of its memory image, and commit, run and stop of a program slot. Every
 * answer is computed from what it was sent; a commit walks the ladder table that was written.
 * Build: gcc -O2 -o controller controller.c (the LL2 build does it).
 */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define MEMSZ 0x300000u /* memory image: shared tables from 0x1000, slot A at 1 MB, B at 2 MB */
#define MAXFRAME 1200
#define MAXCLI 16

static unsigned char mem[MEMSZ];
static unsigned status[3], rev[3]; /* [1] program A, [2] program B: 0 not loaded, 1 loaded, 2 running */

/* Shared tables in the order of the status answer: mr b r i, mw b r i, ll r i b t c, dn 0x60-0x65. */
static unsigned global_base(int i)
{
	unsigned a = 0x1000;
	int k;
	for (k = 0; k < i; k++)
		a += (k == 9) ? 4096 * 32 : (k == 10) ? 4096 * 20 : 4096 * 4;
	return a;
}

/* Address block of a slot: ladder table, load table, constants b i r t c, temporaries, end, rev. */
static unsigned block(int slot, int i)
{
	static const unsigned off[9] = { 0, 0x40000, 0x50000, 0x54000, 0x58000, 0x5C000, 0x7C000, 0x80000, 0x84000 };
	return i == 9 ? rev[slot] : slot * 0x100000u + off[i];
}

static unsigned word(unsigned addr)
{
	return addr + 4 > MEMSZ ? 0 : mem[addr] | mem[addr + 1] << 8 | mem[addr + 2] << 16 | (unsigned)mem[addr + 3] << 24;
}

static int hexv(int c)
{
	if (c >= '0' && c <= '9') return c - '0';
	if (c >= 'A' && c <= 'F') return c - 'A' + 10;
	if (c >= 'a' && c <= 'f') return c - 'a' + 10;
	return -1;
}

/* Reads n hex digits at s into *v; -1 when one is not a hex digit. */
static int get(const char *s, int n, unsigned *v)
{
	*v = 0;
	while (n--) {
		int h = hexv(*s++);
		if (h < 0) return -1;
		*v = *v << 4 | h;
	}
	return 0;
}

static char *put(char *p, unsigned v, int n)
{
	while (n--)
		*p++ = "0123456789ABCDEF"[(v >> (4 * n)) & 15];
	return p;
}

/* Walks the ladder table of a slot as LoadLL lays it out; gives the rung count or -1. */
static int check_tables(int slot, unsigned llsz, unsigned ldsz)
{
	unsigned of = block(slot, 0), oe = block(slot, 1), i = 1;
	int rungs = 0;
	if (llsz < 2 || ldsz < 2 || of + llsz * 8 > oe || oe + ldsz * 8 > block(slot, 2)) return -1;
	if (word(of) != 0x100 || word(oe) != 0x200 || word(oe + (ldsz - 1) * 8) != 0x2FF) return -1;
	while (word(of + i * 8) == 0x101) {
		unsigned next = word(of + i * 8 + 4);
		if (next <= of + i * 8 || next >= of + llsz * 8) return -1;
		i = (next - of) / 8;
		rungs++;
	}
	return (word(of + i * 8) == 0x1FF && i == llsz - 1) ? rungs : -1;
}

/* Answers one frame (hex text, checksum included, no CR) into out; gives the answer length. */
static int answer(const char *req, int len, char *out)
{
	unsigned cmd = 0, v, a, n, sum = 0, slot, i;
	char *p = out;
	int e = 0, k;
	for (k = 0; k + 1 < len; k += 2) {
		if (get(req + k, 2, &v) < 0) { e = 3; break; }
		sum += v;
	}
	if (len < 4 || (len & 1)) e = 3;
	else if (!e && (sum & 0xFF)) e = 1; /* bad checksum */
	if (!e) {
		get(req, 2, &cmd);
		req += 2;
		len -= 4; /* fields only */
		p = put(p, cmd, 2);
		switch (cmd) {
		case 1: /* status */
			if (len != 0) { e = 3; break; }
			p = put(p, status[1], 4);
			p = put(p, status[2], 4);
			for (slot = 1; slot <= 2; slot++)
				for (i = 0; i < 10; i++) p = put(p, block(slot, i), 8);
			for (i = 0; i < 17; i++) p = put(p, global_base(i), 8);
			break;
		case 2: /* read addr(8) count(4) */
			if (len != 12 || get(req, 8, &a) || get(req + 8, 4, &n) || n > 256) { e = 3; break; }
			if (a >= MEMSZ || n > MEMSZ - a) { e = 4; break; }
			p = put(p, a, 8);
			for (i = 0; i < n; i++) p = put(p, mem[a + i], 2);
			break;
		case 3: /* write addr(8) data */
			n = (len - 8) / 2;
			if (len < 10 || get(req, 8, &a) || n > 256) { e = 3; break; }
			if (a >= MEMSZ || n > MEMSZ - a) { e = 4; break; }
			for (i = 0; i < n; i++) {
				get(req + 8 + 2 * i, 2, &v);
				mem[a + i] = (unsigned char)v;
			}
			p = put(p, a, 8);
			p = put(p, n, 4);
			break;
		case 4: { /* commit slot(2) rev(8) ladder size(8) load size(8) */
			unsigned r, llsz, ldsz;
			int rungs;
			if (len != 26 || get(req, 2, &slot) || get(req + 2, 8, &r) || get(req + 10, 8, &llsz) || get(req + 18, 8, &ldsz)) { e = 3; break; }
			if (slot < 1 || slot > 2) { e = 6; break; }
			if (status[slot] == 2) { e = 7; break; }
			if ((rungs = check_tables(slot, llsz, ldsz)) < 0) { e = 8; break; }
			status[slot] = 1;
			rev[slot] = r;
			p = put(p, slot, 2);
			p = put(p, status[slot], 4);
			p = put(p, rev[slot], 8);
			p = put(p, rungs, 4);
			break;
		}
		case 5: /* run slot(2): the other program stops */
			if (len != 2 || get(req, 2, &slot)) { e = 3; break; }
			if (slot < 1 || slot > 2) { e = 6; break; }
			if (status[slot] == 0) { e = 5; break; }
			if (status[3 - slot] == 2) status[3 - slot] = 1;
			status[slot] = 2;
			p = put(p, slot, 2);
			p = put(p, status[1], 4);
			p = put(p, status[2], 4);
			break;
		case 6: /* stop */
			if (len != 0) { e = 3; break; }
			for (slot = 1; slot <= 2; slot++)
				if (status[slot] == 2) status[slot] = 1;
			p = put(p, status[1], 4);
			p = put(p, status[2], 4);
			break;
		default:
			e = 2;
		}
	}
	if (e) {
		p = put(out, 0xFF, 2);
		p = put(p, cmd, 2);
		p = put(p, e, 2);
	}
	for (sum = 0, k = 0; out + k < p; k += 2) {
		get(out + k, 2, &v);
		sum += v;
	}
	p = put(p, -sum & 0xFF, 2);
	*p++ = '\r';
	return (int)(p - out);
}

int main(int argc, char **argv)
{
	struct pollfd fds[MAXCLI + 1];
	static char buf[MAXCLI + 1][MAXFRAME];
	static int used[MAXCLI + 1];
	static char out[MAXFRAME];
	struct sockaddr_in sa;
	socklen_t sl = sizeof sa;
	int one = 1, n = 1, i;

	if (argc != 2) {
		fprintf(stderr, "usage: %s PORT\n", argv[0]);
		return 2;
	}
	memset(&sa, 0, sizeof sa);
	sa.sin_family = AF_INET;
	sa.sin_port = htons((unsigned short)atoi(argv[1]));
	sa.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
	fds[0].fd = socket(AF_INET, SOCK_STREAM, 0);
	setsockopt(fds[0].fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
	if (bind(fds[0].fd, (struct sockaddr *)&sa, sizeof sa) < 0 || listen(fds[0].fd, 4) < 0) {
		perror("controller");
		return 1;
	}
	getsockname(fds[0].fd, (struct sockaddr *)&sa, &sl);
	printf("controller listening on 127.0.0.1:%d\n", ntohs(sa.sin_port));
	fflush(stdout);
	fds[0].events = POLLIN;
	for (;;) {
		if (poll(fds, n, -1) < 0) continue;
		if ((fds[0].revents & POLLIN) && n <= MAXCLI) {
			fds[n].fd = accept(fds[0].fd, NULL, NULL);
			fds[n].events = POLLIN;
			used[n++] = 0;
		}
		for (i = 1; i < n; i++) {
			char c;
			if (!(fds[i].revents & (POLLIN | POLLHUP | POLLERR))) continue;
			if (read(fds[i].fd, &c, 1) != 1) { /* closed: the last client takes its place */
				close(fds[i].fd);
				fds[i] = fds[--n];
				memcpy(buf[i], buf[n], used[n]);
				used[i] = used[n];
				i--;
				continue;
			}
			if (c == '\n') continue;
			if (c != '\r') {
				if (used[i] < MAXFRAME) buf[i][used[i]++] = c;
				continue;
			}
			if (write(fds[i].fd, out, answer(buf[i], used[i], out)) < 0) perror("controller");
			used[i] = 0;
		}
	}
}
