#!/usr/bin/env bash
# Installs what the site needs on Debian: Mono with ASP.NET MVC 3 / Web API / Razor 2, the
# fastcgi host, nginx and Mono.Data.Sqlite (the .NET SDK is already on the machine).
set -euo pipefail
apt-get update -qq
DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx-light \
  libmono-system-web-mvc3.0-cil libmono-system-web-razor2.0-cil libmono-system-web-webpages2.0-cil \
  libmono-system-web-webpages-razor2.0-cil libmono-system-web-http-webhost4.0-cil libmono-sqlite4.0-cil >/dev/null
