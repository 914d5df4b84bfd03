#!/usr/bin/env bash
# Points the host names of the outside web services at this machine, so that the client reaches
# the stand-ins of stubs/WebServices and never the Internet, and trusts the skin host stand-in's
# certificate (the system's store, which also feeds Mono's). Run as root.
set -e
cd "$(dirname "$0")"
grep -q "bugtracker.example" /etc/hosts || echo "127.0.0.1 bugtracker.example www.skinhost.example" >> /etc/hosts
if ! cmp -s skinhost.crt /usr/local/share/ca-certificates/skinhost-stand-in.crt; then
  cp skinhost.crt /usr/local/share/ca-certificates/skinhost-stand-in.crt
  update-ca-certificates
fi
