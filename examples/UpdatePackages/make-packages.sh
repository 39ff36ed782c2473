#!/usr/bin/env bash
# Makes update packages for the update and option tool (024) in the folder given (default: ./packages):
#   UpdateL3x/system_update.deb        Debian package, Version 3.1.0  (valid for a secure-boot device; dpkg-deb default compression, control.tar.xz)
#   UpdateL3/system_update_2.1.0.deb   Debian package, Version 2.1.0  (refused on a secure-boot device; -Zgzip, control.tar.gz)
#   Update/fullupdate_IDX043.zip       release update of the telnet line: component.list and 8 flash images (not a .deb)
#   firmware/gsm_firmware.bin          a modem firmware file
set -euo pipefail
out=$(realpath -m "${1:-packages}")
work=$(mktemp -d); trap 'rm -rf "$work"' EXIT
mkdir -p "$out/UpdateL3x" "$out/UpdateL3" "$out/Update" "$out/firmware"

deb() { # version, target[, compression option]
  mkdir -p "$work/deb$1/DEBIAN" "$work/deb$1/usr/local/etc"
  printf 'Package: prireren-system-update\nVersion: %s\nArchitecture: armhf\nMaintainer: Update Team <update@example.org>\nDescription: PrireRen system update\n' "$1" > "$work/deb$1/DEBIAN/control"
  echo "$1" > "$work/deb$1/usr/local/etc/software-index.dat"
  dpkg-deb ${3:-} --root-owner-group --build "$work/deb$1" "$2" >/dev/null
}
deb 3.1.0 "$out/UpdateL3x/system_update.deb"
deb 2.1.0 "$out/UpdateL3/system_update_2.1.0.deb" -Zgzip

mkdir -p "$work/zip"
{ echo '<ComponentList>'; echo '  <Version>IDX043</Version>'; echo '  <Files>'
  for part in LOADER_R KERNEL_R ROOTFS_R APPFS_R LOADER_N KERNEL_N ROOTFS_N APPFS_N; do
    head -c 65536 /dev/urandom > "$work/zip/sysupgrade_$part.bin"
    echo "    <File><CopyFrom>sysupgrade_$part.bin</CopyFrom><FileSignature>$(sha1sum "$work/zip/sysupgrade_$part.bin" | cut -d' ' -f1)</FileSignature></File>"
  done
  echo '  </Files>'; echo '</ComponentList>'; } > "$work/zip/component.list"
rm -f "$out/Update/fullupdate_IDX043.zip"
(cd "$work/zip" && zip -q "$out/Update/fullupdate_IDX043.zip" component.list ./*.bin)
head -c 32768 /dev/urandom > "$out/firmware/gsm_firmware.bin"
find "$out" -type f | sort
