#!/usr/bin/env python3
"""Stand-in for the CaveSniper instrument: a device that answers CaveExplorer's serial protocol.

Usage: sniper.py TERMINAL [SURVEY.txt]
It opens TERMINAL (the far end of the pty pair made by ./start) and serves the commands the
programs send, each five bytes with no line end:
  Name?  answers "CaveSniper"             Count  answers how many records it holds
  Unit?  answers 0, 1 or 2 (m, ft, in)    Point  answers the next shot as a .txt data line
  WrPom  + four native 32-bit integers: stores the record, answers one line
  WrEnd  ends an upload (no answer)
Shots come from the data lines of SURVEY.txt; records received by WrPom are kept beside them.
Each command, and each record received, is listed on standard output.
"""
import os
import struct
import sys


def wczytaj(sciezka):
    """Unit and data lines of a survey .txt (unit line, column header, shots; ';' comments)."""
    jednostka, strzaly, naglowek = 0, [], False
    with open(sciezka, encoding="latin-1") as f:
        for linia in f:
            linia = linia.strip()
            slowo = linia.upper()
            if not linia or linia.startswith(";") or "GPS" in slowo and not naglowek:
                continue
            if not naglowek and slowo.startswith(("METER", "METR", "FEET", "INCH")):
                jednostka = 1 if slowo.startswith("FEET") else 2 if slowo.startswith("INCH") else 0
            elif not naglowek:
                naglowek = True
            else:
                strzaly.append(linia)
    return jednostka, strzaly


def main():
    jednostka, strzaly = wczytaj(sys.argv[2]) if len(sys.argv) > 2 and sys.argv[2] else (0, [])
    rekordy, nastepny, bufor = [], 0, b""
    fd = os.open(sys.argv[1], os.O_RDWR | os.O_NOCTTY)
    print("ready: %d shots, unit %d" % (len(strzaly), jednostka), flush=True)

    def odpowiedz(tekst):
        os.write(fd, (tekst + "\r\n").encode("latin-1"))

    while True:
        try:
            dane = os.read(fd, 256)
        except OSError:  # the other end of the pair was closed
            dane = b""
        if not dane:
            return
        bufor += dane
        while len(bufor) >= 5:
            komenda = bufor[:5].decode("latin-1")
            if komenda == "WrPom":
                if len(bufor) < 21:
                    break
                rekord = struct.unpack("=4i", bufor[5:21])
                bufor = bufor[21:]
                rekordy.append(rekord)
                odpowiedz("OK")
                print("WrPom %d %d %d %d" % rekord, flush=True)
                continue
            if komenda not in ("Name?", "Count", "Unit?", "Point", "WrEnd"):
                bufor = bufor[1:]  # not a command: skip a byte and look again
                continue
            bufor = bufor[5:]
            if komenda == "Name?":
                odpowiedz("CaveSniper")
            elif komenda == "Count":
                nastepny = 0
                odpowiedz(str(len(strzaly) + len(rekordy)))
            elif komenda == "Unit?":
                odpowiedz(str(jednostka))
            elif komenda == "Point":
                odpowiedz(strzaly[nastepny] if nastepny < len(strzaly) else "")
                nastepny += 1
            print(komenda, len(strzaly) + len(rekordy), flush=True)


main()
