#!/usr/bin/python3
"""Stand-in for the remote-control programmer on the serial port: an HCD-Lite or an HCD-900
(chosen at start), played on a pseudo-terminal. It answers each frame the program sends with the
reply the program checks for, and keeps what is written to it in the state folder:

  tty           the pseudo-terminal's path (start.sh binds it over the serial ports)
  frames.log    one line a command or frame received, in hex
  eeprom.bin    the last EEPROM image written (Lite stream, or HCD-900 0x34 frames in order)
  firmware.bin  the last firmware uploaded (Lite XModem blocks, or HCD-900 0x02 blocks)

A restart of the HCD-900 (the physical act recover900 asks for) is SIGUSR1 or the line "restart"
on standard input.
"""
import argparse
import os
import select
import signal
import sys
import time
import tty

LITE_BOOT, LITE_VERSION, LITE_SERIAL, LITE_NAME = 0x61, (2, 1, 3), (0x12, 0x34, 0x56), "MHZ"
HCD900_ID, HCD900_VERSION = (0x12, 0x34), (0x10, 0x06, 0x02)     # version 1006.02: boot 10
CHIP_SIZE = {0x00: 2048, 0x01: 4096, 0x0B: 4096, 0x02: 8192, 0x0C: 1024, 0x06: 512, 0x07: 2048,
             0x0D: 4096, 0x08: 2048}


def crc16(data):
    crc = 0
    for b in data:
        crc ^= b << 8
        for _ in range(8):
            crc = ((crc << 1) ^ 0x1021) if crc & 0x8000 else crc << 1
            crc &= 0xFFFF
    return crc


def reply900(data):
    """55 55 01, the data, then the checksum (0x01 + data + checksum wrap to 0) and 04; 04, 05
    and 55 go out behind an 05."""
    out = bytearray(b"\x55\x55\x01")
    for b in data:
        if b in (0x04, 0x05, 0x55):
            out.append(0x05)
        out.append(b)
    cs = (-(1 + sum(data))) & 0xFF
    if cs in (0x04, 0x05, 0x55):
        out.append(0x05)
    out += bytes([cs, 0x04])
    return bytes(out)


class Device:
    def __init__(self, fd, model, state):
        self.fd, self.model, self.state = fd, model, state
        self.buf = bytearray()
        self.image, self.image_size = None, 0        # Lite EEPROM stream being received
        self.xmodem = None                           # Lite firmware being received
        self.written, self.addresses = bytearray(), set()   # HCD-900 0x34 frames
        self.firmware = bytearray()
        self.restarted = False
        self.freq_next, self.freq_count = None, 0

    def send(self, data):
        os.write(self.fd, data)

    def log(self, text):
        with open(os.path.join(self.state, "frames.log"), "a") as f:
            f.write(text + "\n")

    def save(self, name, data):
        with open(os.path.join(self.state, name), "wb") as f:
            f.write(data)

    def restart(self):
        self.log("restart")
        self.restarted = True
        self.freq_next = None
        if self.model == "900":
            self.send(reply900([0xFF, 0x00]))

    def tick(self):
        """The Freq page: after 0x11 the HCD-900 reports what it hears, now and then."""
        if self.freq_next is not None and time.monotonic() >= self.freq_next:
            self.freq_count = (self.freq_count + 1) & 0xFF
            self.send(reply900([0x11, self.freq_count, 0x43, 0x39]))
            self.freq_next = time.monotonic() + 0.8

    def feed(self, data):
        self.buf += data
        step = self.lite if self.model == "lite" else self.hcd900
        while self.buf and step():
            pass

    # ---- HCD-Lite: 4-byte commands, "1" and "2", the EEPROM stream and XModem ----
    def lite(self):
        b = self.buf
        if self.image is not None:
            n = min(len(b), self.image_size - len(self.image))
            self.image += b[:n]
            del b[:n]
            if len(self.image) == self.image_size:
                self.save("eeprom.bin", self.image)
                self.log("image %d bytes" % self.image_size)
                self.image = None
                self.send(b"OK")
            return True
        if self.xmodem is not None:
            return self.lite_xmodem()
        c = b[0]
        if c == 0x31:                                   # "1": start the upload
            del b[:1]
            self.log("31")
            self.xmodem = bytearray()
            self.send(b"HCD-Lite " + LITE_NAME.encode() + b" bootloader: upload begin\r\n\x00C")
            return True
        if c == 0x32:                                   # "2": bootloader mode
            del b[:1]
            self.log("32")
            self.send(("HCD-Lite " + LITE_NAME + "\r\n").encode())
            return True
        if c not in (0x16, 0x64, 0x66, 0x88, LITE_BOOT):
            del b[:1]
            return True
        if len(b) < 4:
            return False
        cmd = bytes(b[:4])
        del b[:4]
        self.log(cmd.hex(" "))
        if cmd == b"\x16\x03\x77\x56":
            self.send(b"OK")
        elif cmd == b"\x64\x00\x00\x00":
            self.send(bytes([LITE_BOOT, *LITE_VERSION, 0x00, *LITE_SERIAL]))
        elif cmd == b"\x66\x00\x00\x00":
            self.send(b"OK")
        elif cmd[:3] == b"\x66\x02\x00":
            self.send(b"OK")
            if cmd[3] in CHIP_SIZE:
                self.image, self.image_size = bytearray(), CHIP_SIZE[cmd[3]]
        elif cmd[0] == LITE_BOOT:                       # the unit's boot and version: who is there
            self.send(("HCD-Lite " + LITE_NAME + "\r\n").encode())
        return True

    def lite_xmodem(self):
        b = self.buf
        if b[0] == 0x01:
            if len(b) < 133:
                return False
            block = bytes(b[:133])
            del b[:133]
            data = block[3:131]
            if block[1] == 0xFF - block[2] and crc16(data) == (block[131] << 8 | block[132]):
                self.xmodem += data
                self.send(b"\x06")
            else:
                self.send(b"\x15")
        elif b[0] == 0x04:                              # EOT
            del b[:1]
        elif b[0] == 0x17:                              # ETB: the upload is over
            del b[:1]
            self.save("firmware.bin", self.xmodem)
            self.log("xmodem %d bytes" % len(self.xmodem))
            self.xmodem = None
        else:
            del b[:1]
        return True

    # ---- HCD-900: 55 55 cmd data checksum 04, 04/05/55 escaped by 05 ----
    def hcd900(self):
        b = self.buf
        if len(b) < 2:
            return False
        if b[0] != 0x55 or b[1] != 0x55:
            del b[:1]
            return True
        body, i = bytearray(), 2
        while i < len(b):
            if b[i] == 0x05 and i + 1 < len(b):
                body.append(b[i + 1])
                i += 2
            elif b[i] == 0x05:
                return False
            elif b[i] == 0x04:
                break
            else:
                body.append(b[i])
                i += 1
        else:
            return False
        raw = bytes(b[:i + 1])
        del b[:i + 1]
        if not body:
            return True
        cmd, data = body[0], body[1:-1]
        self.log(raw.hex(" "))
        if cmd != 0x11:
            self.freq_next = None
        if cmd == 0x10:
            self.send(reply900([0xFF, 0x00] if self.restarted else [0x10, 0x00]))
            self.restarted = False
        elif cmd == 0x00:
            self.send(reply900([0x00, *HCD900_ID, *HCD900_VERSION] + [0x00] * 6))
        elif cmd == 0x01:
            self.send(reply900([0x00] * 16))
        elif cmd == 0x34:
            address = bytes(data[1:6])
            if address in self.addresses:
                self.written, self.addresses = bytearray(), set()
            self.addresses.add(address)
            self.written += data[6:134]
            self.save("eeprom.bin", self.written)
            self.send(reply900([0x34, 0, 0, 0, 0, 0, 0x00]))
        elif cmd == 0x02:
            block = data[2] | data[3] << 8
            end = (block + 1) * 256
            if len(self.firmware) < end:
                self.firmware += bytes(end - len(self.firmware))
            self.firmware[block * 256:end] = data[4:260]
            self.save("firmware.bin", self.firmware)
            self.send(reply900([0x02, 0x00]))
        else:
            if cmd == 0x03:                             # erase
                self.firmware = bytearray()
            if cmd == 0x11:
                self.freq_next = time.monotonic() + 0.8
            self.send(reply900([cmd, 0x00]))
        return True


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--model", choices=["lite", "900"], required=True)
    parser.add_argument("--state", required=True, help="folder for tty, frames.log, eeprom.bin, firmware.bin")
    args = parser.parse_args()
    os.makedirs(args.state, exist_ok=True)

    master, slave = os.openpty()
    tty.setraw(slave)
    os.set_blocking(master, False)
    with open(os.path.join(args.state, "tty"), "w") as f:
        f.write(os.ttyname(slave))
    device = Device(master, args.model, args.state)
    restart = []
    signal.signal(signal.SIGUSR1, lambda *a: restart.append(1))
    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
    print("device: HCD-%s on %s" % ("Lite" if args.model == "lite" else "900", os.ttyname(slave)), flush=True)

    inputs = [master] + ([sys.stdin] if not sys.stdin.closed and sys.stdin.readable() else [])
    while True:
        try:
            ready, _, _ = select.select(inputs, [], [], 0.05)
        except InterruptedError:
            ready = []
        if restart:
            restart.clear()
            device.restart()
        if master in ready:
            try:
                data = os.read(master, 4096)
            except (BlockingIOError, OSError):
                data = b""
            if data:
                device.feed(data)
        if sys.stdin in ready:
            line = sys.stdin.readline()
            if not line:
                inputs.remove(sys.stdin)
            elif line.strip() == "restart":
                device.restart()
        device.tick()


if __name__ == "__main__":
    main()
