#!/usr/bin/env python3
# Stand-in for a mobile phone's IrMC sync service (OBEX over Bluetooth RFCOMM).
# It listens on 127.0.0.1 at the loopback port that the radio file (env DRARAVEX_RADIO) gives
# the phone's IrMC sync service (UUID 00001104-0000-1000-8000-00805F9B34FB; the first such
# `service` line, or the one for the device address given as the first argument) and serves
# the files under DRARAVEX_PHONE_DIR (default: the folder "phone" beside this script).
# Usage: DRARAVEX_RADIO=stubs/radio.txt python3 stubs/phone.py [ADDR] &
import os, signal, socket, socketserver, struct, sys

IRMC_SYNC = "00001104-0000-1000-8000-00805F9B34FB"
MAX_PACKET = 0x400
OK, CONTINUE, BAD_REQUEST, NOT_FOUND, NOT_IMPLEMENTED, UNAVAILABLE = 0xA0, 0x90, 0xC0, 0xC4, 0xD1, 0xD3


def log(text):
	print("phone: " + text, flush=True)


def find_port(radio, addr):
	with open(radio) as f:
		for line in f:
			parts = line.rstrip("\r\n").split(" ", 4)
			if parts[0] == "service" and len(parts) >= 4 and parts[2].upper() == IRMC_SYNC \
					and (addr is None or parts[1].upper() == addr.upper()):
				return parts[1], int(parts[3])
	sys.exit("phone: no IrMC sync service line in %s" % radio)


def headers(data):
	"""Parses OBEX headers into a dict of header id -> raw value."""
	ret, pos = {}, 0
	while pos < len(data):
		hid, kind = data[pos], data[pos] >> 6
		if kind in (0, 1):
			hlen = struct.unpack(">H", data[pos + 1:pos + 3])[0]
			ret[hid], pos = data[pos + 3:pos + hlen], pos + hlen
		else:
			size = 1 if kind == 2 else 4
			ret[hid], pos = data[pos + 1:pos + 1 + size], pos + 1 + size
	return ret


def packet(code, payload=b""):
	return struct.pack(">BH", code, 3 + len(payload)) + payload


class Session(socketserver.BaseRequestHandler):
	connection_ids = 0

	def recv_exact(self, n):
		buf = b""
		while len(buf) < n:
			part = self.request.recv(n - len(buf))
			if not part:
				return None
			buf += part
		return buf

	def object(self, name):
		"""The bytes of a named object under the data folder, or None."""
		parts = name.replace("\\", "/").split("/")
		if not name or name.startswith("/") or ".." in parts or ":" in name:
			return None
		root = os.path.realpath(self.server.data_dir)
		path = os.path.realpath(os.path.join(root, *parts))
		if not path.startswith(root + os.sep) or not os.path.isfile(path):
			return None
		with open(path, "rb") as f:
			return f.read()

	def handle(self):
		max_packet, pending, connected = MAX_PACKET, None, False
		while True:
			head = self.recv_exact(3)
			if head is None:
				return
			opcode, length = struct.unpack(">BH", head)
			body = self.recv_exact(length - 3) if length > 3 else b""
			if body is None:
				return
			if opcode == 0x80:
				version, flags, client_max = struct.unpack(">BBH", body[:4])
				max_packet = max(255, min(client_max, MAX_PACKET))
				target = headers(body[4:]).get(0x46)
				if target != b"IRMC-SYNC":
					log("CONNECT target=%r -> 0xD3 SERVICE UNAVAILABLE" % target)
					self.request.sendall(packet(UNAVAILABLE, struct.pack(">BBH", 0x10, 0, max_packet)))
					continue
				Session.connection_ids += 1
				connected, pending = True, None
				log("CONNECT IRMC-SYNC max=0x%x -> 0xA0 OK connection-id=%d" % (max_packet, Session.connection_ids))
				self.request.sendall(packet(OK, struct.pack(">BBHBI", 0x10, 0, max_packet, 0xCB, Session.connection_ids)))
			elif opcode in (0x03, 0x83):
				if pending is None:
					name = headers(body).get(0x01, b"").decode("utf-16-be").rstrip("\0")
					data = self.object(name) if connected else None
					if data is None:
						log("GET %s -> 0xC4 NOT FOUND" % name if connected else "GET before CONNECT -> 0xD3 SERVICE UNAVAILABLE")
						self.request.sendall(packet(NOT_FOUND if connected else UNAVAILABLE))
						continue
					pending = [name, data, 0]
				name, data, sent = pending
				room = max_packet - 6
				if len(data) - sent > room:
					chunk, code, hid = data[sent:sent + room], CONTINUE, 0x48
					pending[2] = sent + room
				else:
					chunk, code, hid, pending = data[sent:], OK, 0x49, None
				log("GET %s -> 0x%X %s %d bytes (%d/%d)" % (name, code, "Body" if hid == 0x48 else "End-of-Body", len(chunk), sent + len(chunk), len(data)))
				self.request.sendall(packet(code, struct.pack(">BH", hid, 3 + len(chunk)) + chunk))
			elif opcode == 0x81:
				log("DISCONNECT -> 0xA0 OK")
				self.request.sendall(packet(OK))
				return
			else:
				log("opcode 0x%02X -> 0xD1 NOT IMPLEMENTED" % opcode)
				self.request.sendall(packet(NOT_IMPLEMENTED))


def stop(signum, frame):
	raise KeyboardInterrupt


def main():
	addr, port = find_port(os.environ["DRARAVEX_RADIO"], sys.argv[1] if len(sys.argv) > 1 else None)
	socketserver.ThreadingTCPServer.allow_reuse_address = True
	server = socketserver.ThreadingTCPServer(("127.0.0.1", port), Session)
	server.daemon_threads = True
	server.data_dir = os.environ.get("DRARAVEX_PHONE_DIR") or os.path.join(os.path.dirname(os.path.abspath(__file__)), "phone")
	signal.signal(signal.SIGTERM, stop)
	signal.signal(signal.SIGINT, stop)
	log("IrMC sync of %s on 127.0.0.1:%d serving %s" % (addr, port, server.data_dir))
	try:
		server.serve_forever()
	except KeyboardInterrupt:
		pass
	server.server_close()
	log("stopped")


if __name__ == "__main__":
	main()
