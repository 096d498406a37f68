# Builds the app, the stand-ins and the tests (make), runs the tests (make test) or starts the
# app on the stand-in phone beside the service stand-in (make run).
APP := src/bin/Debug/net48
SERVICE := stubs/service/bin/Debug/net48
TESTS := tests/bin/Debug/net48
NUGET := $(or $(NUGET_PACKAGES),$(HOME)/.nuget/packages)
XUNIT := $(NUGET)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

SHELL := /bin/bash

.PHONY: build test run

build:
	dotnet build -v q -nologo src/MellaVio.csproj
	dotnet build -v q -nologo stubs/service/Service.csproj
	dotnet build -v q -nologo tests/MellaVio.Tests.csproj
	gcc -shared -fPIC -O2 -Wall -o $(APP)/libmellaviophone.so stubs/phone/phone.c -lpthread -ldl
	install -m 644 $(APP)/libmellaviophone.so $(TESTS)/

test: build
	mkdir -p tests/bin/home
	set -o pipefail; HOME=$(CURDIR)/tests/bin/home MELLAVIO_SERVICE=$(CURDIR)/$(SERVICE)/MellaVioService.exe \
		xvfb-run -a mono $(XUNIT) $(TESTS)/MellaVio.Tests.dll -parallel none -noshadow $(XUNIT_ARGS) | tee tests/bin/result.txt
	@sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' \
		tests/bin/result.txt | awk '{ print $$1 - $$2 - $$3 - $$4 " passed, " $$2 + $$3 " failed" }'

run: build
	sh stubs/run.sh $(APP)/MellaVio.exe $(SERVICE)/MellaVioService.exe
